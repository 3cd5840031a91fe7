/*
 * Grid item component contract that exposes an IGrid through its Grid property.
 */
using Norvilio.ObjectStorage.Locales;
using Norvilio.ObjectStorage.Types;
using Norvilio.OneSite.Contents;
using Norvilio.OneSite.Sections;

namespace Norvilio.OneSite;

public interface IGridItem : IOneSiteComponent
{
    IGrid Grid { get; }
}
