/*
 * Async lookups of a Site, either by template path or by domain.
 */
using Norvilio.ObjectStorage.Errors;
using Norvilio.ObjectStorage.Templates;
using Norvilio.OneSite.Intl;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.OneSite.Services;

public interface IOneSiteProvider
{
    Task<Site> GetTemplateByPathAsync(
        string path,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// The nullable tuple pairs the Site with a Guid Id, so callers must check for null.
    /// </summary>
    Task<(Guid Id, Site Site)?> GetByDomainAsync(
        string domain,
        CancellationToken cancellationToken);
}
