/*
 * A dialog that lets the user pick a subscribed platform and a business scope, then creates a flow
 * for that pair and closes the dialog with the new flow as its result.
 */
using System.Collections.Generic;
using System.Linq;
using Norvilio.Identity;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flow;

public partial class AutoflowCreateDailog
{
    [Parameter]
    public BusinessScope Content { get; set; } = default!;

    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = default!;

    IReadOnlyList<SocialPlatform> AllPlatforms = [];

    /// <summary>
    /// True while either choice is missing or any existing flow already has both the same platform
    /// id and the same business id.
    /// </summary>
    bool Disabled => Platform == null || Business == null || FlowManager.Flows.Any(x => x.Platform.Id == Platform.Id && x.BusinessScope.Id == Business.Id);

    SocialPlatform? Platform = null;

    BusinessScope? Business = null;

    protected override void OnInitialized()
    {
        AllPlatforms = Auth.User.GetSubscribedPlatforms(1L);
    }

    private void PlatformChanged(SocialPlatform platform)
    {
        Platform = platform;
    }

    /// <summary>
    /// Creates the flow of the picked platform and business and closes with it.
    /// </summary>
    private async Task Confirm()
    {
        // Both selections are assumed set here; Disabled is false only when both are non-null.
        var flow = await FlowManager.CreateAsync(Platform!, Business!);
        await DialogInstance.CloseAsync(flow);
    }
}
