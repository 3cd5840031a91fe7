/*
 * Renders a Fluent UI dialog body showing one collected social contact: a title with avatar and
 * name, a grid of collection and filter facts, a scrollable log of flow events, and buttons for
 * changing the contact's filter status by hand. BuildRenderTree hands four render fragments to
 * FluentDialogBody, and each fragment reads the same component state: Contact, ToC, Events and the
 * two source lists. When Contact is null, the title, details and actions fragments emit nothing,
 * and only the open-profile button is still drawn. Allow, Deny and Pend are bound as click
 * handlers, and closing goes through the cascaded DialogInstance.
 */
#pragma warning disable 1591

namespace Norvilio.Autorun.Components.Flow.DataView
{
    using Norvilio.Autorun.Components.Accounts;
    using Norvilio.Components;
    using Norvilio.MatrixFramework;
    using Norvilio.MatrixFramework.Flow;
    using Norvilio.MatrixFramework.Flow.Stores;
    using Norvilio.SocialSdk;
    using Norvilio.SocialSdk.Automation;
    using Norvilio.SocialSdk.Unofficial;
    using Lantern;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using Microsoft.FluentUI.AspNetCore.Components;
    using System.Collections.Generic;
    using System.Linq;
    using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

    public partial class ContactDetailDialog : ComponentBase
    {
        /// <summary>
        /// The contact being shown; every fragment except RenderTitleAction checks it for null
        /// before touching any of its members.
        /// </summary>
        private SocialContact? Contact;

        /// <summary>
        /// When true, the peer-probability row is hidden even if the contact has a FilterScore.
        /// </summary>
        private bool ToC;
        /// <summary>
        /// Flow event log entries, drawn in list order as one row each in RenderDetails; an empty
        /// list hides the whole log section, including its separators.
        /// </summary>
        private List<AutoflowEventLog> Events = new();
        /// <summary>
        /// Candidate sources for Extend events whose operation is not GroupMember; entries are
        /// matched by Id against the event's SourceId.
        /// </summary>
        private List<SocialTarget> SourceContacts = new();
        /// <summary>
        /// Candidate sources for Extend events whose operation is GroupMember, matched the same way
        /// as SourceContacts.
        /// </summary>
        private List<SocialTarget> SourceGroups = new();

        /// <summary>
        /// Supplies the flow whose PlatformId is used both to build the profile link and to render
        /// source avatars.
        /// </summary>
        [Parameter]
        public ContactDetailDialogOptions Content { get; set; } = default!;

        /// <summary>
        /// Cascaded from the hosting dialog; the close button awaits CloseAsync on it.
        /// </summary>
        [CascadingParameter]
        public IDialogInstance DialogInstance { get; set; } = default!;

        /// <summary>
        /// Builds the contact's profile URL for the flow's platform and opens it with Shell.Open
        /// inside Invoker.Invoke; when no URL comes back, the click does nothing.
        /// </summary>
        void Open()
        {
            var url = ((UnofficialUserIdentifier?)Contact)?.GetProfileUrl(Content.Flow.PlatformId);

            if (url != null)
            {
                Invoker.Invoke(() =>
                {
                    Shell.Open(url);
                });
            }
        }

        [Inject]
        private ActionInvoker Invoker { get; set; } = default!;

        [Inject]
        private MatrixState Matrix { get; set; } = default!;

        [Inject]
        private IStringLocalizer Localizer { get; set; } = default!;

        /// <summary>
        /// Each slot of FluentDialogBody gets a method group cast to RenderFragment, so every slot
        /// re-reads the current fields each time it renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FluentDialogBody>(0);
            builder.AddAttribute(1, "TitleTemplate", (RenderFragment)RenderTitle);
            builder.AddAttribute(2, "TitleActionTemplate", (RenderFragment)RenderTitleAction);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderDetails);
            builder.AddAttribute(4, "ActionTemplate", (RenderFragment)RenderActions);
            builder.CloseComponent();
        }

        private void RenderTitle(RenderTreeBuilder builder)
        {
            // Leaves the title empty rather than dereferencing a missing contact.
            if (Contact == null)
            {
                return;
            }

            var identifier = (UnofficialIdentifier)Contact;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex items-center gap-2 select-text");

            if (Contact.AvatarUrl != null)
            {
                builder.OpenElement(2, "img");
                builder.AddAttribute(3, "class", "w-8 h-8 min-w-8 rounded-full bg-gray-300 border-gray-200 border-1");
                builder.AddAttribute(4, "crossorigin", "anonymous");
                builder.AddAttribute(5, "src", Contact.AvatarUrl);
                // Swaps a broken avatar for the local placeholder and then clears the handler, so
                // a failing placeholder cannot fire onerror again in a loop.
                builder.AddAttribute(6, "onerror", "this.src='./avatar.svg'; this.onerror=null;");
                builder.CloseElement();
            }

            // With both a name and a username, the title shows two lines, for example "Alice" and
            // "@alice". Otherwise a single line uses the first non-null of Name, Username and the
            // identifier's Id.
            if (Contact.Name != null && identifier.Username != null)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "text-base");
                builder.AddContent(9, Contact.Name);
                builder.CloseElement();

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "text-base text-muted");
                builder.AddContent(12, "@" + identifier.Username);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "text-base");
                builder.AddContent(15, Contact.Name ?? identifier.Username ?? identifier.Id.ToString());
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void RenderTitleAction(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FluentButton>(0);
            builder.AddComponentParameter(1, "IconOnly", true);
            builder.AddComponentParameter(2, "Appearance", (ButtonAppearance?)ButtonAppearance.Transparent);
            builder.AddComponentParameter(3, "IconEnd", (Icon)new Icons.Regular.Size20.Open());
            builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Open));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a two-column description list of contact facts, followed by an optional event
        /// log. The fixed sequence numbers let Blazor's diff match elements between renders,
        /// including the numbers reused on each loop iteration.
        /// </summary>
        private void RenderDetails(RenderTreeBuilder builder)
        {
            if (Contact == null)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex flex-col gap-3");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex flex-col");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "description-list grid grid-cols-2 gap-x-12");

            builder.OpenElement(6, "dl");
            builder.AddMarkupContent(7, "<dt>首次采集</dt>");
            builder.OpenElement(8, "dd");
            builder.AddContent(9, UnixTimeExtensions.ToDisplayRecentTime(Contact.CreatedAt));
            builder.CloseElement();
            builder.CloseElement();

            // A FilteredAt of zero or less is treated as never filtered, so its row is left out.
            if (Contact.FilteredAt > 0L)
            {
                builder.OpenElement(10, "dl");
                builder.AddMarkupContent(11, "<dt>筛选时间</dt>");
                builder.OpenElement(12, "dd");
                builder.AddContent(13, UnixTimeExtensions.ToDisplayRecentTime(Contact.FilteredAt));
                builder.CloseElement();
                builder.CloseElement();
            }

            var statusText = Norvilio.MatrixFramework.Flow.DisplayTextExtensions.ToDisplayText(Contact.FilterStatus);
            // Appends the denial reason in parentheses after the status, giving for example
            // "Denied (reason text)"; a reason of None leaves the bare status.
            if (Contact.FilterDeniedReason != FilterDeniedReason.None)
            {
                statusText += " (" + Norvilio.MatrixFramework.Flow.DisplayTextExtensions.ToDisplayText(Contact.FilterDeniedReason) + ")";
            }

            builder.OpenElement(14, "dl");
            builder.AddMarkupContent(15, "<dt>当前状态</dt>");
            builder.OpenElement(16, "dd");
            builder.AddAttribute(17, "style", StyleExtensions.GetColorStyle(Contact.FilterStatus));
            builder.AddContent(18, statusText);
            builder.CloseElement();
            builder.CloseElement();

            // FilterScore is nullable, and the interpolation prints its value with a percent sign,
            // so a score of 87 is shown as "87%".
            if (!ToC && Contact.FilterScore.HasValue)
            {
                builder.OpenElement(19, "dl");
                builder.AddMarkupContent(20, "<dt>同行概率</dt>");
                builder.OpenElement(21, "dd");
                builder.AddContent(22, $"{Contact.FilterScore}%");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            // The log block is framed by a top and a bottom border line and scrolls within its max
            // height.
            if (Events.Count > 0)
            {
                builder.AddMarkupContent(23, "<div class=\"border-t-1 border-gray-200\"></div>");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "flex flex-col gap-2 p-2 scroll-container max-h-50 min-h-20");

                foreach (var entry in Events)
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "flex items-center text-sm gap-2");

                    builder.OpenElement(28, "div");
                    builder.AddContent(29, Norvilio.MatrixFramework.Flow.DisplayTextExtensions.ToDisplayText(entry.NodeKind));
                    builder.CloseElement();

                    var operationText = Norvilio.MatrixFramework.MatrixDisplayTextExtensions.ToDisplayText(entry.OperationType);

                    // Collect events show their operation as the source and add the search keyword
                    // only when one was recorded.
                    if (entry.NodeKind == AutoflowNodeKind.Collect)
                    {
                        builder.OpenElement(30, "div");
                        builder.AddAttribute(31, "class", "text-muted");
                        builder.AddContent(32, "(来自 : " + operationText + ")");
                        builder.CloseElement();

                        if (entry.Keyword != null)
                        {
                            builder.OpenElement(33, "div");
                            builder.AddAttribute(34, "class", "text-muted");
                            builder.AddContent(35, "(关键词 : " + entry.Keyword + ")");
                            builder.CloseElement();
                        }
                    }
                    else if (entry.NodeKind == AutoflowNodeKind.Extend)
                    {
                        // The operation type picks the list to search: a GroupMember operation
                        // looks in SourceGroups, and anything else looks in SourceContacts. For
                        // example, SourceId 42 with GroupMember finds the group whose Id is 42.
                        SocialTarget? source = null;
                        if (entry.SourceId.HasValue)
                        {
                            var targets = entry.OperationType == MatrixOperationType.GroupMember ? SourceGroups : SourceContacts;
                            source = targets.FirstOrDefault(x => x.Id == entry.SourceId);
                        }

                        // When there is no SourceId or no entry matches, the row falls back to the
                        // operation text alone instead of an avatar.
                        if (source == null)
                        {
                            builder.OpenElement(36, "span");
                            builder.AddAttribute(37, "class", "text-muted");
                            builder.AddContent(38, "(来自 : " + operationText + ")");
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.AddMarkupContent(39, "<span>(来自 : </span>");
                            // The matched source is drawn as an avatar between the "from" label
                            // and the operation text, using the flow's platform.
                            builder.OpenComponent<SociaTargetAvatar>(40);
                            builder.AddComponentParameter(41, "Target", (ISocialTarget)source);
                            builder.AddComponentParameter(42, "PlatformId", Content.Flow.PlatformId);
                            builder.CloseComponent();
                            builder.OpenElement(43, "span");
                            builder.AddAttribute(44, "class", "text-muted");
                            builder.AddContent(45, operationText + ")");
                            builder.CloseElement();
                        }
                    }
                    else if (entry.NodeKind == AutoflowNodeKind.Filter || entry.NodeKind == AutoflowNodeKind.AiFilter)
                    {
                        // Filter and AiFilter rows show a colored status word, which is omitted
                        // when the status is None.
                        if (entry.FilterStatus != FilterStatus.None)
                        {
                            builder.OpenElement(46, "span");
                            builder.AddAttribute(47, "class", GetFilterStatusClass(entry.FilterStatus));
                            builder.AddContent(48, Norvilio.MatrixFramework.Flow.DisplayTextExtensions.ToDisplayText(entry.FilterStatus));
                            builder.CloseElement();
                        }
                    }
                    else if (entry.NodeKind == AutoflowNodeKind.Touch)
                    {
                        builder.OpenElement(49, "div");
                        builder.AddAttribute(50, "class", "text-muted");
                        builder.AddContent(51, "(" + operationText + ")");
                        builder.CloseElement();

                        // Touch rows always show the operation, and they add the colored outcome
                        // only when the TouchStatus is not None.
                        if (entry.TouchStatus != TouchStatus.None)
                        {
                            builder.OpenElement(52, "span");
                            builder.AddAttribute(53, "class", GetTouchStatusClass(entry.TouchStatus));
                            builder.AddContent(54, Norvilio.MatrixFramework.Flow.DisplayTextExtensions.ToDisplayText(entry.TouchStatus));
                            builder.CloseElement();
                        }
                    }

                    if (entry.AccountId.HasValue)
                    {
                        // The executing account is looked up by Id in the shared MatrixState; an
                        // Id with no matching account shows no executor.
                        var account = Matrix.Accounts.FirstOrDefault(x => x.Id == entry.AccountId.Value);
                        if (account != null)
                        {
                            builder.OpenElement(55, "div");
                            builder.AddAttribute(56, "class", "h-5 flex gap-2 items-center");
                            builder.AddMarkupContent(57, "<span>(</span>");
                            builder.OpenComponent<AccountHeader>(58);
                            builder.AddComponentParameter(59, "Account", account);
                            builder.AddComponentParameter(60, "Height", "20px");
                            builder.AddComponentParameter(61, "Tooltip", true);
                            builder.CloseComponent();
                            builder.AddMarkupContent(62, "<span>执行 )</span>");
                            builder.CloseElement();
                        }
                    }

                    // The spacer pushes the timestamp to the right end of each row.
                    builder.OpenComponent<FluentSpacer>(63);
                    builder.CloseComponent();

                    builder.OpenElement(64, "div");
                    builder.AddAttribute(65, "class", "text-muted");
                    builder.AddContent(66, UnixTimeExtensions.ToDisplayRecentTime(entry.CreatedAt));
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.AddMarkupContent(67, "<div class=\"border-t-1 border-gray-200\"></div>");
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Offers only the transitions that change the status. Allowed shows the deny and reset
        /// buttons, Denied shows the allow and reset buttons, and any other status shows allow and
        /// deny. The close button is always present.
        /// </summary>
        private void RenderActions(RenderTreeBuilder builder)
        {
            if (Contact == null)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex gap-3 w-full");

            if (Contact.FilterStatus != FilterStatus.Allowed)
            {
                builder.OpenComponent<FluentButton>(2);
                builder.AddComponentParameter(3, "BackgroundColor", "var(--color-success)");
                builder.AddComponentParameter(4, "Color", "white");
                builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Allow));
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(7, "筛选通过")));
                builder.CloseComponent();
            }

            if (Contact.FilterStatus != FilterStatus.Denied)
            {
                builder.OpenComponent<FluentButton>(8);
                builder.AddComponentParameter(9, "BackgroundColor", "var(--color-error)");
                builder.AddComponentParameter(10, "Color", "white");
                builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Deny));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(13, "筛选拒绝")));
                builder.CloseComponent();
            }

            // Resetting to pending is offered only once the contact has a final Allowed or Denied
            // status.
            if (Contact.FilterStatus == FilterStatus.Allowed || Contact.FilterStatus == FilterStatus.Denied)
            {
                builder.OpenComponent<FluentButton>(14);
                builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Pend));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(17, "设置为待筛选")));
                builder.CloseComponent();
            }

            // Separates the status buttons from the close button, which sits at the far right.
            builder.OpenComponent<FluentSpacer>(18);
            builder.CloseComponent();

            builder.OpenComponent<FluentButton>(19);
            builder.AddComponentParameter(20, "Class", "w-20");
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CloseAsync()));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(23, "关闭")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Maps a filter status to a text color class; None and any unlisted value get the muted
        /// class.
        /// </summary>
        private static string GetFilterStatusClass(FilterStatus status) => status switch
        {
            FilterStatus.Allowed => "text-success",
            FilterStatus.Denied => "text-error",
            FilterStatus.Filtering => "text-accent",
            _ => "text-muted",
        };

        /// <summary>
        /// Maps a touch outcome to a text color class; None and any unlisted value get the muted
        /// class.
        /// </summary>
        private static string GetTouchStatusClass(TouchStatus status) => status switch
        {
            TouchStatus.Succeeded => "text-success",
            TouchStatus.Failed => "text-error",
            TouchStatus.Skipped => "text-warning",
            _ => "text-muted",
        };

        /// <summary>
        /// Input passed to the dialog through the Content parameter.
        /// </summary>
        public class ContactDetailDialogOptions
        {
            public long ContactId { get; set; }

            public TargetRole TargetRole { get; set; }

            public SocialContact? Contact { get; set; }

            /// <summary>
            /// Required at construction, so the Content.Flow.PlatformId reads in Open and
            /// RenderDetails always have a flow to read from.
            /// </summary>
            public required Autoflow Flow { get; set; }
        }
    }
}
