/*
 * Grid component contract that lets an IGridItem be removed from it.
 */
using Norvilio.ObjectStorage.Types;

namespace Norvilio.OneSite.Contents;

public interface IGrid : IOneSiteComponent
{
    void Remove(IGridItem item);
}
