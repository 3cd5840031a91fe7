/*
 * Renders one exception as a dialog body: its full type name, its message, its stack trace and
 * then a nested tree of inner exceptions. The message and the stack trace each appear only when
 * they are non-blank. HasInnerExceptions decides whether the inner section is drawn.
 * RenderInnerExceptions returns a fragment for one level and calls itself for every inner
 * exception that has inner exceptions of its own. For example, an aggregate of two exceptions,
 * each wrapping one more, shows two indented blocks, and each of those holds one further block.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Tracking;

public class ExceptionDetailDialog : ComponentBase
{
    /// <summary>
    /// The exception to show. It is dereferenced without a null check, so rendering before it is
    /// set throws.
    /// </summary>
    [Parameter]
    public Exception Content { get; set; } = null!;

    /// <summary>
    /// An AggregateException is judged by its InnerExceptions collection. Any other exception is
    /// judged by its single InnerException.
    /// </summary>
    private static bool HasInnerExceptions(Exception ex) =>
        ex is AggregateException agg ? agg.InnerExceptions.Count > 0 : ex.InnerException != null;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentDialogBody>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(2, "div");
            __builder2.AddAttribute(3, "class", "flex flex-col gap-3 select-text scroll-container");
            __builder2.AddAttribute(4, "style", "overflow-x:auto;max-height:calc(100vh - 250px);max-width:1060px");
            __builder2.OpenElement(5, "div");
            __builder2.AddAttribute(6, "class", "flex flex-col");
            __builder2.OpenElement(7, "span");
            __builder2.AddAttribute(8, "class", "font-semibold text-error text-base break-all");
            // The runtime type's full name is the heading, and break-all lets a long name wrap
            // instead of widening the dialog.
            __builder2.AddContent(9, Content.GetType().FullName);
            __builder2.CloseElement();
            if (!string.IsNullOrWhiteSpace(Content.Message))
            {
                __builder2.OpenElement(10, "div");
                __builder2.AddAttribute(11, "class", "text-text whitespace-pre-wrap text-sm");
                __builder2.AddContent(12, Content.Message);
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
            // An exception that was never thrown has no stack trace, so it is shown without this
            // section.
            if (!string.IsNullOrWhiteSpace(Content.StackTrace))
            {
                __builder2.AddMarkupContent(13, "<div class=\"border-t-1 border-gray-200\"></div>\r\n            ");
                __builder2.OpenElement(14, "div");
                __builder2.AddAttribute(15, "class", "flex w-full h-full flex-col gap-2");
                __builder2.AddMarkupContent(16, "<span class=\"text-muted text-sm font-medium\">堆栈跟踪</span>\r\n                ");
                __builder2.OpenElement(17, "div");
                __builder2.AddAttribute(18, "class", "text-muted text-[13px] whitespace-pre-wrap");
                __builder2.AddContent(19, Content.StackTrace);
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            // ── Inner exceptions ──
            if (HasInnerExceptions(Content))
            {
                __builder2.OpenElement(20, "div");
                __builder2.AddAttribute(21, "class", "flex flex-col gap-1 pt-1 border-t-1 border-gray-200");
                __builder2.OpenElement(22, "span");
                __builder2.AddAttribute(23, "class", "text-muted text-sm");
                __builder2.AddMarkupContent(24, "\r\n                    内部异常 ");
                // Only aggregates get a count after the label, because any other exception has at
                // most one inner exception.
                __builder2.AddContent(25, Content is AggregateException agg ? $"({agg.InnerExceptions.Count} 个)" : "");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(26, "\r\n                ");
                // Depth starts at 1 for the first nested level and goes up by one on each
                // recursive call.
                __builder2.AddContent(27, RenderInnerExceptions(Content, 1));
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    private RenderFragment RenderInnerExceptions(Exception currentEx, int depth)
    {
        // Both callers check HasInnerExceptions first, so this list is not empty when they call.
        IEnumerable<Exception> innerExceptionList = currentEx is AggregateException agg
            ? agg.InnerExceptions
            : currentEx.InnerException == null
                ? []
                : [currentEx.InnerException];

        return (__builder2) =>
        {
            __builder2.OpenElement(28, "div");
            __builder2.AddAttribute(29, "class", "flex flex-col gap-1");

            foreach (var inner in innerExceptionList)
            {
                // Each inner exception gets its own left-bordered, indented block. Deeper levels
                // are rendered inside it, so the indentation adds up with depth.
                __builder2.OpenElement(30, "div");
                __builder2.AddAttribute(31, "class", "border-l-2 border-gray-200 pl-4 ml-2 flex flex-col gap-1");

                // ── Inner exception header ──
                __builder2.OpenElement(32, "div");
                __builder2.AddAttribute(33, "class", "font-semibold text-error text-sm break-all");
                __builder2.AddContent(34, inner.GetType().FullName);
                __builder2.CloseElement();

                if (!string.IsNullOrWhiteSpace(inner.Message))
                {
                    __builder2.OpenElement(35, "div");
                    // Unlike the top-level message, which uses pre-wrap, pre-line here collapses
                    // runs of spaces while keeping line breaks.
                    __builder2.AddAttribute(36, "class", "whitespace-pre-line text-sm");
                    __builder2.AddContent(37, inner.Message);
                    __builder2.CloseElement();
                }

                if (!string.IsNullOrWhiteSpace(inner.StackTrace))
                {
                    __builder2.OpenElement(38, "div");
                    __builder2.AddAttribute(39, "class", "flex flex-col gap-1");
                    __builder2.AddMarkupContent(40, "<span class=\"text-muted text-[13px]\">堆栈跟踪</span>\r\n                            ");
                    __builder2.OpenElement(41, "div");
                    __builder2.AddAttribute(42, "class", "text-muted p-2 rounded text-[13px] whitespace-pre-line overflow-x-auto");
                    __builder2.AddContent(43, inner.StackTrace);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }

                // Recursively render inner exceptions of this inner exception
                if (HasInnerExceptions(inner))
                {
                    __builder2.AddContent(44, RenderInnerExceptions(inner, depth + 1));
                }

                __builder2.CloseElement();
            }
            __builder2.CloseElement();
        };
    }
}
