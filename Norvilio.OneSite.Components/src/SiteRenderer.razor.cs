/*
 * Renders a complete HTML document for the first page of a site, with design mode off.
 * OnInitialized picks that page, links it back to its site, and builds one RenderState holding the
 * tenant, template flag, site and page. BuildRenderTree writes the doctype and a head containing
 * the page title, an optional favicon from the site logo, the component stylesheet and a
 * HeadOutlet. It then writes a body that cascades the RenderState to a PageRenderer, which draws
 * the page.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components
{
    public class SiteRenderer : ComponentBase
    {
        [Parameter]
        public Site Site { get; set; }

        [Parameter]
        public Guid TenantId { get; set; }

        [Parameter]
        public bool IsTemplate { get; set; }

        /// <summary>
        /// Page is public and is assigned only in OnInitialized, so later parameter changes do not
        /// switch pages.
        /// </summary>
        public Page Page;

        private RenderState RenderState;

        [Inject]
        private IStringLocalizer Localizer { get; set; }

        /// <summary>
        /// Site.Pages must contain at least one page, because index 0 is read without a check.
        /// Pages after the first are never rendered.
        /// </summary>
        protected override void OnInitialized()
        {
            Page = Site.Pages[0];
            // The page's Site back-reference is set before rendering, so code reached from
            // PageRenderer can go from the page to its site.
            Page.Site = Site;

            // DesignMode false makes SectionRenderer omit every toolbar and the add-content menu,
            // so the output is the published view.
            RenderState = new RenderState
            {
                DesignMode = false,
                TenantId = TenantId,
                IsTemplate = IsTemplate,
                Site = Site,
                Page = Page
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<!DOCTYPE html>\r\n");
            builder.OpenElement(1, "html");
            builder.AddAttribute(2, "lang", "en");

            builder.OpenElement(3, "head");
            builder.AddMarkupContent(4, "<meta charset=\"utf-8\">\r\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\r\n    <base href=\"/\">\r\n\r\n    ");
            builder.OpenElement(5, "title");
            builder.AddContent(6, (string)Page.Title);
            builder.CloseElement();
            // The favicon link is written only when the site has a logo, and its URL is resolved
            // for this TenantId.
            if (Site.Logo is not null)
            {
                builder.OpenElement(7, "link");
                builder.AddAttribute(8, "rel", "icon");
                builder.AddAttribute(9, "href", Site.Logo.GetResourceUrl(TenantId));
                builder.AddAttribute(10, "type", "image/x-icon");
                builder.CloseElement();
            }
            builder.OpenElement(11, "link");
            builder.AddAttribute(12, "rel", "stylesheet");
            // Assets maps the static asset path to the URL it is served under, rather than writing
            // the raw path.
            builder.AddAttribute(13, "href", Assets["_content/Norvilio.OneSite.Components/styles.css"]);
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n    ");
            // HeadOutlet renders head content that components further down the tree supply.
            builder.OpenComponent<HeadOutlet>(15);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(16, "\r\n\r\n");

            builder.OpenElement(17, "body");
            builder.AddAttribute(18, "class", "ones");
            builder.OpenComponent<CascadingValue<RenderState>>(19);
            builder.AddComponentParameter(20, "Value", RenderState);
            // IsFixed tells Blazor not to track this cascading value for changes, so descendants
            // receive this single RenderState instance and are not re-rendered when it is
            // replaced.
            builder.AddComponentParameter(21, "IsFixed", true);
            builder.AddComponentParameter(22, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<PageRenderer>(23);
                childBuilder.AddComponentParameter(24, "Page", Page);
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
