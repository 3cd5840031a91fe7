using Norvilio.Identity;
using Norvilio.OneSite.Services;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite;

/// <summary>
/// The user's sites and the site templates. A template manager sees every template, other users the live
/// ones.
/// </summary>
[ChangeTracking]
public partial class OneSiteState(IOneSiteService siteService, IOneSiteTemplateService templateService, AuthState auth)
{
    public LoadState LoadState { get; private set; }

    public partial ChangeTrackingList<OneSiteAggregate> Sites { get; set; } = [];

    public partial ChangeTrackingList<OneSiteAggregate> SiteTemplates { get; set; } = [];

    public async Task LoadAsync()
    {
        LoadState = LoadState.Loading;
        var sites = await siteService.GetListAsync().ConfigureAwait(false);
        var templates = auth.User?.HasOneSiteTemplateManagedPermission == true
            ? await templateService.GetListAsync().ConfigureAwait(false)
            : await templateService.GetListAsync(true, default).ConfigureAwait(false);
        Sites = [.. sites.Select(x => new OneSiteAggregate(this, siteService, false, x))];
        SiteTemplates = [.. templates.Select(x => new OneSiteAggregate(this, templateService, true, x))];
        LoadState = LoadState.Loaded;
        AcceptChanges();
    }

    /// <summary>A new template, or a new site, blank or from a template; the lists are read again with it.</summary>
    public async Task<OneSiteAggregate> CreateAsync(string name, string? description, bool template, long? templateId)
    {
        IOneSiteService service = template ? templateService : siteService;
        var request = new OneSiteApiCreateRequest { Name = name, Description = description, TemplateId = templateId };
        var id = await service.CreateAsync(request).ConfigureAwait(false);
        await LoadAsync().ConfigureAwait(false);
        return (template ? SiteTemplates : Sites).First(x => x.Id == id);
    }

    /// <summary>A site or template of the lists, loading them first if they are not.</summary>
    public async Task<OneSiteAggregate?> GetAsync(long id, bool template)
    {
        if (LoadState != LoadState.Loaded)
            await LoadAsync().ConfigureAwait(false);
        return (template ? SiteTemplates : Sites).FirstOrDefault(x => x.Id == id);
    }

    internal void Remove(OneSiteAggregate site)
    {
        (site.IsTemplate ? SiteTemplates : Sites).Remove(site);
        AcceptChanges();
    }
}
