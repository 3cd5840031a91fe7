/*
 * Tracks which usage category a flow's account view shows, keeping a 24-hour flag tied to the
 * selected category.
 */
using Norvilio.Identity;
using Norvilio.MatrixFramework.Flow;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flow;

public partial class AccountUsageView
{
    [Parameter]
    public Autoflow Flow { get; set; } = default!;

    bool Is24Hour = true;

    int CategoryIndex = 0;

    private void CategoryIndexChanged(int index)
    {
        CategoryIndex = index;
        // Only index 0 sets the 24-hour flag; any other index, such as 1, clears it.
        Is24Hour = index == 0;
    }
}
