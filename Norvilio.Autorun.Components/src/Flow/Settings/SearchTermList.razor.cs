/*
 * Backs a list of one type of a flow's search terms, showing either the active or the disabled
 * ones depending on DisabledItems. The same flag picks the list's colours and what removing does:
 * on the active list terms are disabled, and on the disabled list they are deleted. Terms can be
 * removed one at a time or by language, and copied by language to the clipboard.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size12;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;
using Microsoft.JSInterop;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Flow.Settings;

public partial class SearchTermList
{
    [Parameter] public Autoflow Flow { get; set; } = null!;
    [Parameter] public SearchTermType TermType { get; set; }
    [Parameter] public bool DisabledItems { get; set; }

    private string? BgStyle;

    protected override void OnInitialized()
    {
        // Computed once at initialization, so a later change of DisabledItems keeps the first
        // style.
        BgStyle = DisabledItems ? "border:1px solid #f4bfab;background-color:#FDF6F3" : "border:1px solid #9fd89f;background-color:#f1faf1";
    }

    /// <summary>
    /// Acts through the flow on every term of TermType in that language.
    /// </summary>
    private Task RemoveKeyword(string language)
    {
        if (DisabledItems)
        {
            return Flow.DeleteTermAsync(TermType, language);
        }
        else
        {
            return Flow.DisableTermAsync(TermType, language);
        }
    }

    private Task RemoveKeyword(AutoflowSearchTerm searchTerm)
    {
        if (DisabledItems)
        {
            return searchTerm.DeleteAsync();
        }
        else
        {
            return searchTerm.DisableAsync();
        }
    }

    /// <summary>
    /// Copies this list's terms of the language, one a line.
    /// </summary>
    private Task Copy(string language) => Js.InvokeVoidAsync("navigator.clipboard.writeText", string.Join("\n", Flow.SearchTerms
        .Where(x => x.Type == TermType && x.IsDisabled == DisabledItems && x.Language == language).Select(x => x.ToDisplayText()))).AsTask();

    [Inject] IJSRuntime Js { get; set; } = null!;
    [Inject] IStringLocalizer Localizer { get; set; } = null!;
}
