using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow.DataView;

// Loads the contact with its events and the contacts and groups it was intercepted from; the manual decisions.
public partial class ContactDetailDialog
{
    protected override async Task OnInitializedAsync()
    {
        ToC = Content.TargetRole == TargetRole.Consumer;
        var id = Content.Contact?.Id ?? Content.ContactId;
        await using var db = Content.Flow.CreateEventDbContext();
        Contact = ToC
            ? await db.ConsumerFilterStates.AsNoTracking().Where(x => x.ContactId == id).Select(SocialContact.ConsumerSelectorExpression).FirstOrDefaultAsync()
            : await db.BusinessFilterStates.AsNoTracking().Where(x => x.ContactId == id).Select(SocialContact.BusinessSelectorExpression).FirstOrDefaultAsync();
        Contact ??= Content.Contact;
        Events = await db.EventLogs.AsNoTracking().Where(x => x.TargetId == id).OrderBy(x => x.Id).ToListAsync();
        var sourceIds = Events.Where(x => x.SourceId != null).Select(x => x.SourceId!.Value).Distinct().ToList();
        SourceContacts = await db.Contacts.AsNoTracking().Where(x => sourceIds.Contains(x.Id))
            .Select(x => new SocialTarget { Id = x.Id, Name = x.Name, Username = x.Username, AvatarUrl = x.AvatarUrl }).ToListAsync();
        SourceGroups = await db.GroupFilterStates.AsNoTracking().Where(x => sourceIds.Contains(x.GroupId))
            .Select(x => new SocialTarget { Id = x.GroupId, Name = x.Name, Username = x.Username, AvatarUrl = x.AvatarUrl }).ToListAsync();
    }

    private Task Allow() => SetStatusAsync(FilterStatus.Allow);

    private Task Deny() => SetStatusAsync(FilterStatus.Deny);

    private Task Pend() => SetStatusAsync(FilterStatus.None);

    private async Task SetStatusAsync(FilterStatus status)
    {
        var id = Contact!.Id;
        await Content.Flow.SetContactFilterStatus(Content.TargetRole, Contact.FilterStatus, status, q => q.Where(x => x.Id == id));
        await DialogInstance.CloseAsync(status);
    }
}
