using Bunit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow.CustomTask;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Tests.Flow;

/// <summary>
/// A flow's custom tasks: importing users the user names.
/// </summary>
public class CustomTaskTests : BunitContext, IAsyncLifetime
{
    private readonly string _folder = Directory.CreateTempSubdirectory("flowimport").FullName;

    private Microsoft.AspNetCore.Builder.WebApplication _server = null!;

    public async Task InitializeAsync()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        _server = await AI.AIClientTests.AddAIClientAsync(Services);
        Services.AddFluentUIComponents();
        Services.AddMatrix(o => o.UserDataDirectory = _folder).AddMatrixDbContext(_folder).AddMatrixFlow().AddMatrixFlowDbContext(_folder, () => _folder);
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task ACustomTaskImportsTheUsersThatExistAsAllowedContacts()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2C, 1);
        var dialogs = Render<FluentDialogProvider>();
        var view = Render<CustomTaskView>(p => p.Add(x => x.Flow, flow));
        view.FindAll("fluent-button").Single(x => x.TextContent.Contains("创建任务")).Click();
        dialogs.WaitForAssertion(() => Assert.Contains("导入客户", dialogs.Markup));
        dialogs.Find("fluent-radio-group").TriggerEvent("onradiochange", new RadioEventArgs { Id = dialogs.Find("fluent-radio[value=Customer]").Id, Value = "Customer" });
        // A username, an id, a username the platform cannot have, and a name given twice.
        dialogs.Find("fluent-textarea").Change("@lina_kim7\n#2000001, bad name!\nlina_kim7");
        dialogs.Find("fluent-checkbox").Change(true);
        dialogs.FindAll("fluent-button").Single(x => x.TextContent.Contains("action.confirm")).Click();

        // The list shows the task done: two imported, one failed.
        view.FindAll("fluent-button").First(x => x.TextContent.Trim() == "已完成").Click();
        view.WaitForAssertion(() => Assert.Contains("导入客户", view.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("(标记为筛选通过)", view.Markup);
        await using var db = flow.CreateEventDbContext();
        var imported = await db.ConsumerFilterStates.Include(x => x.Contact).ToListAsync();
        Assert.Equal(2, imported.Count);
        Assert.Contains(imported, x => x.Contact.Username == "lina_kim7" && x.Contact.AvatarUrl != null);
        Assert.All(imported, x => Assert.Equal((FilterStatus.Allow, true), (x.FilterStatus, x.ImportTaskId != null)));
        Assert.Equal(1, await db.CustomTaskTargets.CountAsync(x => x.Status == AutoflowCustomTaskStatus.Failed));
    }
}
