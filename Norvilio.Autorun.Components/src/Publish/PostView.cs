/*
 * Page, shown inside MainLayout, that lists stored post publish records. On first load it opens
 * its own database context, makes sure the schema exists, and reads every record into Posts, which
 * stays empty until the query finishes.
 */
using Norvilio.AI;
using Norvilio.Autorun.Matrix.Accounts;
using Norvilio.Autorun.Matrix.Generation.Topics;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Posting;
using Norvilio.MatrixFramework.Posting.Stores;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.EntityFrameworkCore;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.MatrixFramework.Automation;
using Norvilio.Autorun.Components.Layouts;

namespace Norvilio.Autorun.Components.Publish
{
[Layout(typeof(MainLayout))]
public partial class PostView
{
    [Inject] private MatrixState Matrix { get; set; } = null!;
    [Inject] private IDbContextFactory<PostingDbContext> DbFactory { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    private List<PostPublishRecord> Posts = new List<PostPublishRecord>();

    /// <summary>
    /// Reads the records, newest first.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // A new context per load, disposed when the method ends.
        await using var db = await DbFactory.CreateDbContextAsync();
        // Creates the database and tables if missing, so an empty store yields an empty list
        // rather than a query failure.
        await db.Database.EnsureCreatedAsync();
        // AsNoTracking because the records are only displayed; the whole table is read with no
        // paging.
        Posts = await db.Records.AsNoTracking().OrderByDescending(x => x.Id).ToListAsync();
    }
}
}
