/*
 * Shows one flow chosen by the route Id. It can also open a run's report dialog when the route
 * carries a ReportId. OnParametersSet syncs AutoflowManager.CurrentFlow with the route, and
 * BuildRenderTree shows an empty-state message or the flow's detail view. OnAfterRenderAsync
 * consumes ReportId once to show the report.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Linq;
using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Flow;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

[Route("/flow/{Id:long}")]
[Route("/flow/{Id:long}/report/{ReportId:long}")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Flow : ComponentBase
{
	[Parameter] public long Id { get; set; }

	/// <summary>A run's report to open over the flow (the finish toast's address).</summary>
	[Parameter] public long? ReportId { get; set; }

	protected override Task OnAfterRenderAsync(bool firstRender)
	{
		// Renders without a report id do nothing.
		if (ReportId is not { } reportId)
			return Task.CompletedTask;
		// Cleared before the dialog task starts, so renders that happen while the dialog is open
		// do not open it a second time.
		ReportId = null;
		return Norvilio.Autorun.Components.Flows.FlowDialogServiceExtensions.ShowFlowReportDialogAsync(DialogService, Id, reportId);
	}

	protected override void OnParametersSet()
	{
		// The shared current flow is replaced only when the route Id differs. If no flow has that
		// Id, FirstOrDefault yields null and the page shows the choose-a-flow prompt.
		if (State.CurrentFlow?.Id != Id)
		{
			State.CurrentFlow = State.Flows.FirstOrDefault(x => x.Id == Id);
		}
	}

	[Inject]
	private AutoflowManager State { get; set; } = null!;
	[Inject]
	private IDialogService DialogService { get; set; } = null!;
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "flex h-full w-full");

		// An empty flow list takes priority over a missing selection.
		if (State.Flows.Count == 0)
		{
			builder.AddMarkupContent(2, "<div class=\"flex flex-col gap-5 pb-10 w-full h-full items-center justify-center\"><div class=\"text-lg text-muted\">你还没有创建流程</div></div>");
		}
		else if (State.CurrentFlow is null)
		{
			builder.AddMarkupContent(3, "<div class=\"flex flex-col gap-5 pb-10 w-full h-full items-center justify-center\"><div class=\"text-lg text-muted\">选择流程</div></div>");
		}
		else
		{
			builder.OpenComponent<AutoflowDetailView>(4);
			builder.AddComponentParameter(5, "Class", "flex-1");
			builder.AddComponentParameter(6, "Flow", State.CurrentFlow);
			// Keyed by flow Id, so moving to another flow builds a fresh AutoflowDetailView
			// instead of reusing the previous one's state.
			builder.SetKey(State.CurrentFlow.Id);
			builder.CloseComponent();
		}

		builder.CloseElement();
	}
}
