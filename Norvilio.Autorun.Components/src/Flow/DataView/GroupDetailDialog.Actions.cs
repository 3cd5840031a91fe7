using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow.DataView;

// Loads the group as it is stored now, with its events.
public partial class GroupDetailDialog
{
    protected override async Task OnInitializedAsync()
    {
        var id = Content!.Group?.Id ?? Content.GroupId;
        await using var db = Content.Flow.CreateEventDbContext();
        Group = await db.GroupFilterStates.AsNoTracking().Where(x => x.GroupId == id).Select(SocialGroup.SelectExpression).FirstOrDefaultAsync()
            ?? Content.Group!;
        Events.AddRange(await db.EventLogs.AsNoTracking().Where(x => x.TargetId == id && x.TargetType == TargetType.Channel).OrderBy(x => x.Id).ToListAsync());
    }
}
