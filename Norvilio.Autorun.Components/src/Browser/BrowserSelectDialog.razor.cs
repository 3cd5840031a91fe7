/*
 * Lets the user pick one browser from the shared state's browser list, narrowed by platform, tag,
 * proxy and a name search. Each change handler stores its new criterion and then reruns Filter,
 * which rebuilds FilterItems from the Browsers snapshot taken at initialization. Confirm closes
 * the dialog with the first selected browser, or null when nothing is selected.
 */
using System.Threading.Tasks;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Browser;
using Norvilio.SocialSdk;
using Norvilio.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Browser;

public partial class BrowserSelectDialog : ComponentBase
{
    [Inject]
    private MatrixState State { get; set; } = null!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; } = null!;
    [Parameter]
    public SocialPlatform? Content { get; set; }

    private SocialPlatform? SelectedPlatform;
    private MatrixProxy? SelectedProxy;
    private MatrixTag? SelectedTag;
    private String? SearchText;
    private List<MatrixBrowser> Browsers = [];
    private List<MatrixBrowser> FilterItems = [];
    private IEnumerable<MatrixBrowser> SelectedItems = [];

    protected override void OnInitialized()
    {
        // The list is copied once here, so browsers added to State later are not shown while this
        // dialog stays open.
        Browsers = State.Browsers.ToList();
        Filter();
    }

    private Task Confirm() => DialogInstance.CloseAsync(SelectedItems.FirstOrDefault());

    private void OnSearchTextChanged(String? text)
    {
        SearchText = text;
        Filter();
    }

    private void OnSelectedTagChanged(MatrixTag? tag)
    {
        SelectedTag = tag;
        Filter();
    }

    private void OnSelectedPlatformChanged(SocialPlatform? platform)
    {
        SelectedPlatform = platform;
        Filter();
    }

    private void OnSelectedProxyChanged(MatrixProxy? proxy)
    {
        SelectedProxy = proxy;
        Filter();
    }

    private void Filter()
    {
        var items = Browsers.AsEnumerable();

        if (Content != null)
        {
            // When Content is set, browsers that already have an account on that platform are left
            // out, so only browsers still lacking it remain.
            items = items.Where(x => x.LinkedAccounts.All(c => c.Platform.Id != Content.Id)).ToList();
        }

        if (SelectedPlatform != null)
        {
            items = items.Where(x => x.LinkedAccounts.Any(account => account.Platform.Id == SelectedPlatform.Id));
        }

        if (SelectedTag != null)
        {
            items = items.Where(x => x.Tags.Any(t => t.Id == SelectedTag.Id));
        }

        if (SelectedProxy != null)
        {
            // Once a proxy is chosen, browsers with no proxy never match.
            items = items.Where(x => x.Proxy != null && x.Proxy.Id == SelectedProxy.Id);
        }

        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            // This is a case-insensitive substring match, and browsers with a null name never
            // match.
            items = items.Where(x => x.Name?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) is true);
        }

        // Survivors are ordered oldest first by CreatedAt.
        FilterItems = items.OrderBy(x => x.CreatedAt).ToList();
    }
}
