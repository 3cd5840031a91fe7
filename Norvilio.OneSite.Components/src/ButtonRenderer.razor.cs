/*
 * Renders one call-to-action anchor for a Button, picking its CSS classes from the button style,
 * from whether it uses the page's primary colour, and from whether that colour is dark. The
 * cascaded RenderState supplies both the page colour and the design-mode flag, and in design mode
 * the anchor gets no href, so clicking it in the editor does not navigate.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;


namespace Norvilio.OneSite.Components;

public class ButtonRenderer : ComponentBase
{
    [CascadingParameter] public RenderState RenderState { get; set; } = null!;
    [Parameter] public Button Button { get; set; } = null!;

    /// <summary>
    /// Any style other than ButtonStyle.Button is treated as a text link. Only filled primary
    /// buttons check the colour's darkness, choosing white or near-black text to keep contrast.
    /// </summary>
    private string GetButtonClass()
    {
        var b = ClassBuilder.Create();
        if (Button.Style == ButtonStyle.Button)
        {
            b.Append("cta-btn shadow-sm");
            if (Button.PrimaryColor)
            {
                // A null PrimaryColor makes the comparison false, so the button falls back to dark
                // text.
                if (RenderState.Page.PrimaryColor?.IsDark() == true)
                {
                    b.Append("bg-ones-primary text-white");
                }
                else
                {
                    b.Append("bg-ones-primary text-gray-900");
                }
            }
            else
            {
                b.Append("bg-white text-gray-900 dark:bg-gray-800 dark:text-white");
            }
        }
        else
        {
            b.Append("cta-link");
            if (Button.PrimaryColor)
            {
                b.Append("text-ones-primary");
            }
            else
            {
                b.Append("text-gray-900 dark:text-gray-100");
            }
        }

        return b.ToString();
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Outside design mode a missing Link becomes "#", so the anchor always has an href. In
        // design mode href is null, and Blazor then leaves the attribute out.
        string? href = RenderState.DesignMode ? null : Button.Link ?? "#";
        // The target is _blank only when a real Link exists and OpenInNewTab is set, so the "#"
        // fallback always opens in the same tab.
        var target = Button.Link != null && Button.OpenInNewTab ? "_blank" : "_self";

        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", GetButtonClass());
        builder.AddAttribute(2, "href", href);
        builder.AddAttribute(3, "target", target);
        builder.AddContent(4, Button.Text);
        builder.CloseElement();
    }
}
