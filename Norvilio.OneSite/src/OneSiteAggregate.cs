using System.Text.Json;
using System.Text.Json.Nodes;
using Norvilio.OneSite.Services;

namespace Norvilio.OneSite;

/// <summary>A site or template of the user's lists, with the calls on it through its service.</summary>
public class OneSiteAggregate
{
    readonly OneSiteState _state;
    readonly IOneSiteService _service;

    internal OneSiteAggregate(OneSiteState state, IOneSiteService service, bool isTemplate, OneSiteApiSiteItem item)
    {
        _state = state;
        _service = service;
        IsTemplate = isTemplate;
        Id = item.Id;
        Live = item.Live;
        TenantId = item.TenantId;
        Apply(item.Name, item.Description, item.Path, item.Domain, item.CertName, item.CertPass);
    }

    public long Id { get; }
    public bool IsTemplate { get; }
    public Guid TenantId { get; }
    public bool Live { get; private set; }
    public string Name { get; private set; } = string.Empty;
    public string? Description { get; private set; }
    public string? Path { get; private set; }
    public string? Domain { get; private set; }
    public string? CertName { get; private set; }
    public string? CertPass { get; private set; }

    /// <summary>Where the published site is reached; null while it has neither a path nor a domain.</summary>
    public string? GetUrl()
    {
        if (Domain is not null)
            return $"https://{Domain}";
        if (Path is null)
            return null;
        return IsTemplate ? $"https://sites.example/t/{Path}" : $"https://{Path}.sites.example";
    }

    public async Task SetLiveAsync(bool live)
    {
        await _service.SetLiveAsync(new OneSiteApiSetLiveRequest { Id = Id, Live = live }).ConfigureAwait(false);
        Live = live;
    }

    public async Task DeleteAsync()
    {
        await _service.DeleteAsync(Id).ConfigureAwait(false);
        _state.Remove(this);
    }

    public async Task UpdateAsync(OneSiteApiUpdateRequest request)
    {
        request.Id = Id;
        await _service.UpdateAsync(request).ConfigureAwait(false);
        Apply(request.Name, request.Description, request.Path, request.Domain, request.CertName, request.CertPass);
    }

    /// <summary>The site's document with one page at least, its changes accepted.</summary>
    public async Task<Site> GetSiteAsync()
    {
        var json = await _service.GetAsync(Id).ConfigureAwait(false);
        var site = json?.Deserialize<Site>() ?? new Site();
        if (site.Pages.Count == 0)
            site.Pages.Add(new Page());
        site.AcceptChanges();
        return site;
    }

    public async Task SaveSiteAsync(Site site)
    {
        await _service.UpdateAsync(Id, JsonSerializer.SerializeToNode(site)!.AsObject()).ConfigureAwait(false);
        site.AcceptChanges();
    }

    void Apply(string name, string? description, string? path, string? domain, string? certName, string? certPass)
    {
        Name = name;
        Description = description;
        Path = path;
        Domain = domain;
        CertName = certName;
        CertPass = certPass;
    }
}
