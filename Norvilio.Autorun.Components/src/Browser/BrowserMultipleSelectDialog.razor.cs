/*
 * Lets the user pick several browsers from the app state in a dialog, narrowing the list by
 * platform, tag, proxy and name search. Each filter handler stores its value and reruns Filter,
 * which rebuilds the visible list and its selected subset. Selection handlers edit SelectedItems
 * in place and raise SelectedItemsChanged. Confirm closes the dialog with the selection as its
 * result.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Browser;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Microsoft.FluentUI.AspNetCore.Components.Utilities;

namespace Norvilio.Autorun.Components.Browser;

public partial class BrowserMultipleSelectDialog : ComponentBase
{
    /// <summary>
    /// Browsers is a snapshot of State.Browsers taken once at initialization. FilterItems is the
    /// visible subset. SelectedFilterItems holds the visible part of SelectedItems, in selection
    /// order.
    /// </summary>
    private List<MatrixBrowser> Browsers = null!;
    private List<MatrixBrowser> FilterItems = null!;
    private IEnumerable<MatrixBrowser> SelectedFilterItems = [];

    [Parameter]
    public List<MatrixBrowser> SelectedItems { get; set; } = new List<MatrixBrowser>();

    [Parameter]
    public EventCallback<List<MatrixBrowser>> SelectedItemsChanged { get; set; }

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; } = null!;

    [Inject]
    private MatrixState State { get; set; } = null!;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;
    private SocialPlatform SelectedPlatform = null!;
    private MatrixProxy SelectedProxy = null!;
    private MatrixTag SelectedTag = null!;
    private string SearchText = null!;

    protected override void OnInitialized()
    {
        // Filter runs here so that FilterItems is set before the first render.
        Browsers = State.Browsers.ToList();
        Filter();
    }

    private Task Remove(MatrixBrowser item)
    {
        // The item is dropped from both lists, so the visible selection stays consistent without
        // rerunning Filter.
        SelectedItems.Remove(item);
        if (SelectedFilterItems.Contains(item))
        {
            ((List<MatrixBrowser>)SelectedFilterItems).Remove(item);
        }
        return SelectedItemsChanged.InvokeAsync(SelectedItems);
    }

    Task OnSelectAll(bool? selectAll)
    {
        // A null value, as from an indeterminate checkbox, changes nothing. Only visible browsers
        // are added or removed, so hidden selections survive. For example, with 3 selected and 2
        // of them hidden, clearing removes 1 and leaves 2.
        if (selectAll == true)
        {
            foreach (var item in FilterItems)
            {
                if (!SelectedItems.Contains(item))
                {
                    SelectedItems.Add(item);
                }
            }
            return SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
        else if (selectAll == false && SelectedItems.Count > 0)
        {
            SelectedItems.RemoveAll(item => FilterItems.Contains(item));
            return SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
        return Task.CompletedTask;
    }

    Task OnSelect((MatrixBrowser Item, bool Selected) args)
    {
        // Selecting an item that is already selected, or deselecting one that is not, returns
        // without raising the callback.
        if (args.Selected)
        {
            if (!SelectedItems.Contains(args.Item))
            {
                SelectedItems.Add(args.Item);
                return SelectedItemsChanged.InvokeAsync(SelectedItems);
            }
        }
        else if (SelectedItems.Contains(args.Item))
        {
            SelectedItems.Remove(args.Item);
            return SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
        return Task.CompletedTask;
    }

    private void OnSearchTextChanged(string text)
    {
        SearchText = text;
        Filter();
    }

    private void OnSelectedTagChanged(MatrixTag tag)
    {
        SelectedTag = tag;
        Filter();
    }

    private void OnSelectedPlatformChanged(SocialPlatform platform)
    {
        SelectedPlatform = platform;
        Filter();
    }

    private void OnSelectedProxyChanged(MatrixProxy proxy)
    {
        SelectedProxy = proxy;
        Filter();
    }

    private void Filter()
    {
        // Active filters combine with AND, and a null filter or blank search text is skipped.
        // Browsers with no proxy fail the proxy filter, and browsers with a null name fail any
        // search.
        IEnumerable<MatrixBrowser> filterItems = Browsers;
        if (SelectedPlatform is not null)
        {
            filterItems = filterItems.Where(x => x.LinkedAccounts.Any(account => account.Platform.Id == SelectedPlatform.Id));
        }
        if (SelectedTag is not null)
        {
            filterItems = filterItems.Where(x => x.Tags.Any(t => t.Id == SelectedTag.Id));
        }
        if (SelectedProxy is not null)
        {
            filterItems = filterItems.Where(x => x.Proxy is not null && x.Proxy.Id == SelectedProxy.Id);
        }
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            filterItems = filterItems.Where(x => x.Name?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false);
        }
        // The earliest CreatedAt comes first.
        FilterItems = filterItems.OrderBy(x => x.CreatedAt).ToList();

        var selectedFilterItems = new List<MatrixBrowser>();
        foreach (var item in SelectedItems)
        {
            if (FilterItems.Contains(item))
            {
                selectedFilterItems.Add(item);
            }
        }
        SelectedFilterItems = selectedFilterItems;
    }

    Task Confirm()
    {
        // ToList gives the caller a separate list, so later edits to SelectedItems do not change
        // the result.
        return DialogInstance.CloseAsync(SelectedItems.ToList());
    }

    public class BrowserSelectOptions
    {
        public SocialOfficialApiPlatform PlatformExcluded { get; set; } = null!;
        public bool MultipleSelect { get; set; }
    }
}
