/*
 * Holds the open/closed state of a new-content menu, tied to a section and to the id of the
 * element it is anchored to.
 */
using Norvilio.OneSite.Components;

namespace Norvilio.OneSite.Components;

public class NewContentMenuContext
{
    public NewContentMenuContext(Section section, string anchorId)
    {
        Section = section;
        AnchorId = anchorId;
    }

    public Section Section { get; internal set; }
    public string AnchorId { get; }
    public bool Open { get; set; }

    public void Toggle()
    {
        Open = !Open;
    }
}
