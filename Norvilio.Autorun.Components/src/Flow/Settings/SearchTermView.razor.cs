/*
 * Renders the search-term settings for one term type of a flow, in two sections: enabled terms and
 * disabled terms. The enabled count is kept in a field that a change-tracking watch on
 * Flow.SearchTerms refreshes. The disabled count is recomputed on every render. The header buttons
 * call into the Flow for copying, adding, AI generation and stopping generation. The two lists
 * themselves are delegated to SearchTermList, which receives the same Flow and TermType.
 */
using System.Linq.Expressions;
using Norvilio.Identity;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Posting;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.JSInterop;
using Welrevel.Extensions;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ChangeTracking;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.Autorun.Components.Flow.Settings;

public partial class SearchTermView : StateComponentBase
{
    [Inject]
    private IJSRuntime Js { get; set; }

    [Inject]
    private AuthState Auth { get; set; }

    [Inject]
    private AutoflowManager State { get; set; }

    [Parameter]
    public Autoflow Flow { get; set; }

    [Parameter]
    public SearchTermType TermType { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    [Inject]
    private IAIService AI { get; set; }

    /// <summary>
    /// Computed once in OnInitialized from the user's subscription for the flow's platform and
    /// never rechecked, so the AI generate button's disabled state reflects the status at
    /// initialization.
    /// </summary>
    private bool Unavailable;

    /// <summary>
    /// Number of enabled terms of this view's TermType. It decides whether the header shows a
    /// count, whether the copy button appears, and whether the empty message or the list is
    /// rendered.
    /// </summary>
    private int Count;

    protected override void OnInitialized()
    {
        Unavailable = !Auth.User.HasAvailableSubscription(Flow.PlatformId);
        // With ChangeTrackingScope.Always, the callback runs when the watched SearchTerms
        // collection changes and recounts from the whole collection rather than adjusting
        // incrementally.
        Watch(
            Flow,
            x => x.SearchTerms,
            x =>
            {
                // Example: with terms Keyword enabled, Keyword disabled and Tag enabled, and
                // TermType Keyword, Count is 1.
                Count = Flow.SearchTerms.Count(c => c.Type == TermType && !c.IsDisabled);
            },
            ChangeTrackingScope.Always
        );
    }

    /// <summary>
    /// Reachable only from the cancel button, which replaces the AI generate button while
    /// Flow.IsSearchTermsGenerating is true.
    /// </summary>
    private void StopGenerate()
    {
        Flow.StopSearchTermsGenerate();
    }

    /// <summary>
    /// Copies the enabled terms of this view's type, one a line.
    /// </summary>
    private Task Copy() => Js.InvokeVoidAsync("navigator.clipboard.writeText",
        string.Join("\n", Flow.SearchTerms.Where(x => x.Type == TermType && !x.IsDisabled).Select(x => x.ToDisplayText()))).AsTask();

    /// <summary>
    /// The render tree picks between this button and the cancel button from
    /// Flow.IsSearchTermsGenerating each time it renders.
    /// </summary>
    private Task GenerateKeywords() => Flow.GenerateSearchTermsAsync(AI, TermType);

    /// <summary>
    /// Passed as the options callback to ShowDialogAsync. The Content parameter hands the dialog
    /// this view's Flow and TermType, so anything added targets the same list this view shows.
    /// </summary>
    private void AddKeyword(DialogOptions options)
    {
        options.Modal = true;
        options.Header.Title = "添加关键词";
        options.Width = "800px";
        options.Parameters.Add(
            "Content",
            new SearchTermCreateDialog.SearchTermCreateDialogOptions
            {
                Flow = Flow,
                TermType = TermType,
            }
        );
    }

    /// <summary>
    /// Sequence numbers are literal constants so Blazor's diff can match frames across renders.
    /// Branches of each if/else use distinct numbers, and renumbering them changes how the diff
    /// identifies elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col gap-8");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col gap-5");

        builder.OpenElement(4, "div");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex items-center w-full gap-3 h-8");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "text-xl font-semibold");
        builder.AddContent(9, TermType == SearchTermType.Keyword ? "关键词" : "标签");
        builder.AddContent(10, "  ");
        // Passing null when Count is 0 leaves only the label and spacing, so no "(0)" is shown.
        builder.AddContent(11, Count > 0 ? $"({Count})" : null);
        builder.CloseElement();

        builder.OpenComponent<FluentSpacer>(12);
        builder.CloseComponent();

        // The copy button is offered only when at least one enabled term exists; otherwise Copy
        // would write an empty string to the clipboard.
        if (Count > 0)
        {
            builder.OpenComponent<FluentButton>(13);
            builder.AddComponentParameter(14, "Appearance", ButtonAppearance.Subtle);
            builder.AddComponentParameter(15, "IconStart", new Icons.Regular.Size16.Copy());
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Copy)));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(18, "全部复制")));
            builder.CloseComponent();
        }

        builder.OpenComponent<FluentButton>(19);
        builder.AddComponentParameter(20, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(21, "IconStart", new Icons.Regular.Size20.Add());
        builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogService.ShowDialogAsync<SearchTermCreateDialog>(AddKeyword)));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(b => b.AddContent(24, (string)Localizer["action.add"])));
        builder.CloseComponent();

        // The button is a toggle: a spinner with a cancel label while generating, otherwise the AI
        // generate button, which is disabled when Unavailable is true.
        if (Flow.IsSearchTermsGenerating)
        {
            builder.OpenComponent<FluentButton>(25);
            builder.AddComponentParameter(26, "Appearance", ButtonAppearance.Subtle);
            builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(StopGenerate)));
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<FluentSpinner>(29);
                b.AddComponentParameter(30, "Class", "w-4 h-4");
                b.AddComponentParameter(31, "slot", "start");
                b.CloseComponent();
                b.AddMarkupContent(32, "取消生成");
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<FluentButton>(33);
            builder.AddComponentParameter(34, "Appearance", ButtonAppearance.Subtle);
            builder.AddComponentParameter(35, "Disabled", Unavailable);
            builder.AddComponentParameter(36, "IconStart", new Icons.Regular.Size20.Edit());
            builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(GenerateKeywords)));
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(39, "AI 生成")));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "mt-2 text-muted");
        builder.AddMarkupContent(43, "注意：词条数量最大限制为 ");
        // Both branches yield 400, so the displayed limit is the same for either term type.
        builder.AddContent(44, TermType == SearchTermType.Keyword ? 400 : 400);
        builder.CloseElement();
        builder.CloseElement();

        // The enabled list is rendered only when Count is positive; otherwise a muted placeholder
        // takes its place.
        if (Count == 0)
        {
            builder.AddMarkupContent(45, "<div class=\"text-muted\">尚未有启用的关键词</div>");
        }
        else
        {
            builder.OpenComponent<SearchTermList>(46);
            builder.AddComponentParameter(47, "Flow", Flow);
            builder.AddComponentParameter(48, "TermType", TermType);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "flex flex-col gap-5");
        builder.AddMarkupContent(52, "<div class=\"border-t-1 border-gray-200 my-3\"></div>");

        builder.OpenElement(53, "div");
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "flex items-center w-full gap-3 h-8");

        // Recomputed on every render instead of being watched like Count, so it is current
        // whenever the component re-renders.
        var disabledCount = Flow.SearchTerms.Count(x => x.Type == TermType && x.IsDisabled);

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "text-xl text-error font-semibold");
        builder.AddMarkupContent(58, "已禁用 ");
        builder.AddContent(59, disabledCount > 0 ? $"({disabledCount})" : null);
        builder.CloseElement();

        builder.OpenComponent<FluentSpacer>(60);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(62, "<div class=\"mt-2 text-muted\">已禁用的关键词不会用于搜索</div>");
        builder.AddMarkupContent(63, "<div class=\"mt-1 text-muted\">建议不要彻底删除已禁用的关键词，防止未来重复添加</div>");
        builder.CloseElement();

        // Unlike the enabled section, this list is rendered even when disabledCount is 0. It
        // differs from the list above only by DisabledItems being true.
        builder.OpenComponent<SearchTermList>(65);
        builder.AddComponentParameter(66, "Flow", Flow);
        builder.AddComponentParameter(67, "TermType", TermType);
        builder.AddComponentParameter(68, "DisabledItems", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
