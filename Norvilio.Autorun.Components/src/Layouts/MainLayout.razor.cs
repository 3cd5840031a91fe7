/*
 * Builds the main window shell: a fixed header with the brand, connection status and menus, a left
 * navigation list, and the routed page body. On initialization it registers watches on the
 * account, event-bus, scheduled-task and flow state objects. The callbacks copy derived counts and
 * a sorted flow list into fields, and BuildRenderTree reads those fields to draw badges and nav
 * items. Notification and task-status events become message bars and toasts, and clicking a toast
 * that points at a flow report opens that report in a dialog. The toast handler is attached in
 * OnInitialized and detached in OnDispose, so the two must stay paired.
 */
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components.Flows;
using Norvilio.Autorun.Components.Publish;
using Norvilio.Autorun.Components.Shared;
using Norvilio.Autorun.Components.Tracking;
using Norvilio.Components;
using Norvilio.Components.Actions;
using Norvilio.Components.Hybrid;
using Norvilio.EventBus;
using Norvilio.Identity;
using Norvilio.Identity.Components.Client;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Components.Tasks;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Pool;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.Notifications;
using Norvilio.Notifications.Components;
using Norvilio.SocialSdk;
using Lantern;
using Lantern.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace Norvilio.Autorun.Components.Layouts
{
    [Layout(typeof(RootLayout))]
    public partial class MainLayout: StateLayoutComponentBase
    {
        /// <summary>
        /// Injected services. AppToast both raises the Activated event handled by ToastActivated
        /// and registers the app identity used for toasts.
        /// </summary>
        [Inject] IAppToastManager AppToast { get; set; }
        [Inject] ILanternApp App { get; set; }
        [Inject] IDialogService DialogService { get; set; }
        [Inject] INotificationService MessageService { get; set; }
        [Inject] NavigationManager Navigation {get;set;}

        /// <summary>
        /// State objects observed through Watch. EventBus.Status, PoolState.RunMode and AuthState
        /// are read directly during rendering rather than copied into fields.
        /// </summary>
        [Inject] EventBusClient EventBus { get; set; }
        [Inject] MatrixState Matrix { get; set; }
        [Inject] MatrixPoolState PoolState { get; set; }
        [Inject] MatrixTaskScheduler TaskState { get; set; }
        [Inject] AutoflowManager FlowState { get; set; }
        [Inject] AuthState AuthState { get; set; } = default!;
        [Inject] EnvironmentState EnvironmentState { get; set; } = default!;

        [Inject] MatrixOptions Options { get; set; }
        [Inject] IStringLocalizer Localizer { get; set; }

        /// <summary>
        /// FlowScheduleTasks and PostScheduleTasks are filled by the ScheduledTasks watch.
        /// TotalAccounts is filled by the Matrix account-count watch. A value of 0 hides the
        /// matching nav badge.
        /// </summary>
        int FlowScheduleTasks;
        int PostScheduleTasks;
        int TotalAccounts;
        /// <summary>
        /// Holds the flows sorted by PlatformId. It is replaced as a new list on every flow-state
        /// change, so the nav loop always iterates a list this component owns. It starts empty, so
        /// the create-flow item shows until the first callback runs.
        /// </summary>
        List<Autoflow> Flows = new List<Autoflow>();
        /// <summary>
        /// Static, so it is resolved once per process from the application base directory. It is
        /// passed to RegisterToast as the toast icon file.
        /// </summary>
        static string LogoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "favicon.ico");

        const string TutorialUrl = "https://docs.example/wiki/tutorial";

        /// <summary>
        /// Raw CSS injected at the top of every render. It tightens the message-bar provider
        /// spacing, truncates long message text to one line, widens message-bar padding at 40rem
        /// and above, and tints nav icons inside elements with the platform-icon class using the
        /// accent color.
        /// </summary>
        const string LayoutStyle = @"<style>

    .fluent-messagebar-provider {
        padding-bottom: 0 !important;
        row-gap: 0 !important;
    }

    .fluent-messagebar {
        padding-left: 12px;
        padding-right: 12px;

        @media (width >= 40rem) {
            padding-left: 20px !important;
            padding-right: 20px !important;
        }
    }

        .fluent-messagebar .fluent-messagebar-message {
            font-size: 14px !important;
            text-overflow: ellipsis;
            white-space: nowrap;
            overflow: hidden;
        }

    .platform-icon .fluent-nav-icon {
        display: flex !important;
        width: 22px !important;
    }

        .platform-icon .fluent-nav-icon svg {
            fill: var(--color-accent);
        }
</style>
";

        /// <summary>
        /// Shared pill styling for the numeric nav badges and the per-flow business-type badge.
        /// </summary>
        const string BadgeClass = "border-gray-300 border-1 bg-slate-100 rounded-full flex items-center";
        const string BadgeStyle = "font-size:11px;padding-inline:6px;padding-block:2px";
        /// <summary>
        /// HeaderLinkClass and HeaderWarnClass differ only in their border and text color tokens:
        /// accent for the tutorial link, error for the trial or expired-subscription links.
        /// </summary>
        const string HeaderLinkClass = "flex items-center border-1 border-accent text-accent rounded-lg px-2 text-[13.5px] whitespace-nowrap cursor-pointer";
        const string HeaderWarnClass = "flex items-center border-1 border-error text-error rounded-lg px-2 text-[13.5px] whitespace-nowrap cursor-pointer";
        const string StatusClass = "flex items-center gap-2 border-1 rounded-lg px-2 cursor-pointer";

        /// <summary>
        /// Runs once before the first render. Every watch and subscription registered here feeds
        /// fields or state that BuildRenderTree reads.
        /// </summary>
        protected override void OnInitialized()
        {
            

            // When no user data directory is configured, the setup dialog is opened. The returned
            // task is not awaited, so the remaining watches and subscriptions register immediately
            // while the dialog is open.
            if(Options.UserDataDirectory == null)
            {
                DialogService.ShowDialogAsync<EnvPathSettingDialog>(options =>
                {
                    options.Header.Title = "选择数据存储位置";
                    options.Width = "600px";
                    options.Modal = true;
                });
            }

            // Copies the account count into TotalAccounts, which drives the badge on the accounts
            // nav item.
            Watch(Matrix, x => x.Accounts.Count, x => TotalAccounts = x);

            // Registers a watch with no callback. The status is not copied anywhere;
            // BuildRenderTree reads EventBus.Status directly to choose between the connecting
            // indicator, the lost-connection indicator and nothing.
            Watch(EventBus, x => x.Status);

            // Counts active scheduled tasks by type. For example, tasks {flow enabled, flow
            // disabled, post expired, post enabled} give FlowScheduleTasks = 1 and
            // PostScheduleTasks = 1. Tasks whose Type is neither "flow" nor "post" are counted in
            // neither field.
            Watch(TaskState, x => x.ScheduledTasks, x =>
            {
                FlowScheduleTasks = x.Count(c => !c.IsDisabled && !c.IsExpired && c.Type == "flow");
                PostScheduleTasks = x.Count(c => !c.IsDisabled && !c.IsExpired && c.Type == "post");
            });

            // Each NotificationEvent becomes an informational message bar carrying the event's
            // title and body. The call is not awaited.
            SubscribeAction<NotificationEvent>(action =>
            {
                MessageService.ShowMessageBarAsync(options =>
                {
                    options.Intent = MessageBarIntent.Info;
                    options.Title = action.Title;
                    options.Message = action.Body;
                });
            });
            // Only AutoflowTask instances raise a toast. The >= test relies on the enum order:
            // Completed and every status ordered after it count as finished. The toast Argument is
            // "/flow/{flowId}/report/{taskId}", the exact shape ToastActivated parses when the
            // toast is clicked.
            SubscribeAction<MatrixTaskStatusChangedEvent>(action =>
            {
                if (action.Task is AutoflowTask task && task.Status >= MatrixTaskStatus.Completed)
                {
                    AppToast.ShowToast(new AppToastMessage
                    {
                        Title = $"{task.Flow.BusinessScope.Name} ({task.Flow.Platform.Name})",
                        Body = $"流程运行完成，已生成报告，点击查看",
                        Argument = $"/flow/{task.Flow.Id}/report/{task.Id}"
                    });
                }
            }, false);

            // Re-sorts flows by PlatformId for the nav list. If the currently selected flow is no
            // longer in the list, the selection moves to the first remaining flow and navigates to
            // it. If the list is now empty, it navigates to /account instead. When CurrentFlow is
            // already null, the selection and route are left untouched.
            Watch(FlowState, x => x.Flows, x =>
            {
                Flows = x.OrderBy(c => c.PlatformId).ToList();
                if (FlowState.CurrentFlow != null && !Flows.Contains(FlowState.CurrentFlow))
                {
                    FlowState.CurrentFlow = Flows.FirstOrDefault();
                    if(FlowState.CurrentFlow != null)
                    {
                        Navigation.NavigateTo($"/flow/{FlowState.CurrentFlow.Id}");
                    }
                    else
                    {
                        Navigation.NavigateTo("/account");
                    }
                }
            });
            // Subscribes before registering, so a toast activation raised after registration
            // reaches this handler. OnDispose removes the same delegate.
            AppToast.Activated += ToastActivated;
            AppToast.RegisterToast(AuthState.Brand.Name, LogoPath);
        }

        /// <summary>
        /// Handles a clicked toast. Splitting "/flow/12/report/34" on '/' with empty entries
        /// removed gives ["flow","12","report","34"]. That is 4 segments, so flowId = 12 and
        /// reportId = 34, and the report dialog opens. Any other shape, or a non-numeric id, skips
        /// the dialog.
        /// </summary>
        private void ToastActivated(string argument)
        {
            if (argument.StartsWith("/flow/"))
            {
                var seg = argument.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                if (seg.Length == 4 && long.TryParse(seg[1], out var flowId) 
                    && long.TryParse(seg[3], out var reportId))
                {
                    DialogService.ShowFlowReportDialogAsync(flowId, reportId);
                }
            }
            // Runs for every activation, whether or not a dialog was opened, so clicking any toast
            // brings the main window forward.
            App.MainWindow.Show(true);
        }

        /// <summary>
        /// Detaches the toast handler so AppToast does not keep calling into a disposed layout.
        /// </summary>
        protected override void OnDispose()
        {
            AppToast.Activated -= ToastActivated;
        }

        /// <summary>
        /// A null language means automatic detection; the language menu passes null for that item
        /// and culture names for the others.
        /// </summary>
        void SetLanguage(string lang)
        {
            EnvironmentState.SetLanguage(lang);
        }

        /// <summary>
        /// Returns the sign-out task so the menu item's EventCallback awaits it.
        /// </summary>
        Task SignOut()
        {
            return AuthState.SignOutAsync();
        }

        /// <summary>
        /// Builds the render tree by hand. Sequence numbers are fixed literals so the diff can
        /// match each position across renders. Each conditional branch uses its own numbers, so
        /// switching branches replaces frames instead of mismatching them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, LayoutStyle);

            // Header bar
            builder.OpenElement(1, "div");
            // The header is fixed at full width. Its height is h-10 (40px) plus py-1 (4px top and
            // 4px bottom) plus a 1px bottom border, totaling 49px, which the main area offsets
            // below. The app-drag-region class makes the header drag the window; interactive
            // groups opt out with app-no-drag-region.
            builder.AddAttribute(2, "class", "header fixed w-full border-b-1 border-gray-300 bg-accent/5 select-none z-10 app-drag-region py-1");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "flex items-center h-10 mx-3 justify-between");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "flex items-center gap-4");

            builder.OpenElement(7, "a");
            builder.AddAttribute(8, "class", "flex items-center");
            builder.OpenComponent<BrandLogo>(9);
            builder.AddComponentParameter(10, "Class", "w-7 h-7");
            builder.CloseComponent();
            // A non-agent brand, or an agent brand without a name, shows the fixed product
            // heading. Only an agent brand with a name shows that name.
            if (!AuthState.Brand.IsAgent || AuthState.Brand.Name == null)
            {
                builder.AddMarkupContent(11, "<h1 class=\"font-bold ml-2 text-black text-lg\">Norvilio 矩阵</h1>");
            }
            else
            {
                builder.OpenElement(12, "h1");
                builder.AddAttribute(13, "class", "font-bold ml-2 text-black text-lg");
                builder.AddContent(14, AuthState.Brand.Name);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "flex items-center gap-3 app-no-drag-region");
            // Expert users see none of these header links. For other users, the tutorial link is
            // shown only to non-agent brands. The trial warning takes precedence over the
            // expired-subscription warning, so at most one warning link appears.
            if (AuthState.User.Type != UserType.Expert)
            {
                if (!AuthState.Brand.IsAgent)
                {
                    builder.OpenElement(18, "a");
                    builder.AddAttribute(19, "class", HeaderLinkClass);
                    builder.AddAttribute(20, "style", "height:32px");
                    // The click is dispatched as an OpenWindowAction for the tutorial address
                    // rather than handled as a normal link navigation.
                    builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Dispatcher.Notify(new OpenWindowAction(TutorialUrl, true))));
                    builder.AddContent(22, (string)Localizer["label.tutorial"]);
                    builder.CloseElement();
                }
                if (AuthState.User.IsTrialed)
                {
                    builder.OpenElement(23, "a");
                    builder.AddAttribute(24, "class", HeaderWarnClass);
                    builder.AddAttribute(25, "style", "height:32px");
                    builder.AddAttribute(26, "href", "/settings");
                    builder.AddContent(27, (string)Localizer["label.trial"]);
                    builder.CloseElement();
                }
                else if (!AuthState.User.HasAvailableSubscription(false))
                {
                    builder.OpenElement(28, "a");
                    builder.AddAttribute(29, "class", HeaderWarnClass);
                    builder.AddAttribute(30, "style", "height:32px");
                    builder.AddAttribute(31, "href", "/settings");
                    builder.AddContent(32, (string)Localizer["auth:status.subscription.expired"]);
                    builder.CloseElement();
                }
            }

            // Only the Connecting and ConnectionFailed statuses render an indicator; any other
            // status renders nothing here. Both branches use the id state-disconnected, which
            // stays unique because only one branch renders at a time.
            if (EventBus.Status == EventBusConnectionStatus.Connecting)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "id", "state-disconnected");
                builder.AddAttribute(35, "class", StatusClass);
                builder.AddAttribute(36, "style", "height:28px;border-color:var(--warning)");
                builder.OpenElement(37, "span");
                builder.AddAttribute(38, "class", "text-[13.5px] h-5");
                builder.AddAttribute(39, "style", "color:var(--error)");
                builder.AddContent(40, (string)Localizer["status.network.connecting"]);
                builder.CloseElement();
                builder.OpenComponent<FluentIcon<Icons.Filled.Size16.PlugConnected>>(42);
                builder.AddComponentParameter(43, "Value", new Icons.Filled.Size16.PlugConnected());
                builder.AddComponentParameter(44, "Color", Color.Accent);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (EventBus.Status == EventBusConnectionStatus.ConnectionFailed)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "id", "state-disconnected");
                builder.AddAttribute(47, "class", StatusClass);
                builder.AddAttribute(48, "style", "height:28px;border-color:var(--error)");
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "class", "text-[13.5px] h-5");
                builder.AddAttribute(51, "style", "color:var(--error)");
                builder.AddContent(52, (string)Localizer["status.network.connect.lost"]);
                builder.CloseElement();
                builder.OpenComponent<FluentIcon<Icons.Filled.Size16.PlugDisconnected>>(54);
                builder.AddComponentParameter(55, "Value", new Icons.Filled.Size16.PlugDisconnected());
                builder.AddComponentParameter(56, "Color", Color.Error);
                builder.CloseComponent();
                builder.CloseElement();

                // The tooltip anchors to the state-disconnected id, so it must sit in the same
                // branch as the element carrying that id.
                builder.OpenComponent<FluentTooltip>(58);
                builder.AddComponentParameter(59, "Anchor", "state-disconnected");
                builder.AddAttribute(60, "ChildContent", (RenderFragment)(tip =>
                {
                    tip.AddContent(61, (string)Localizer["status.network.connect.lost.help"]);
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "flex items-center gap-3 app-no-drag-region");
            // Two-way binding by hand: Value reads PoolState.RunMode and ValueChanged writes the
            // chosen mode back to it.
            builder.OpenComponent<RunModeMenu>(65);
            builder.AddComponentParameter(66, "Value", PoolState.RunMode);
            builder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<RunMode>(this, value => PoolState.RunMode = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // Header actions
            builder.OpenElement(69, "div");
            // Right-hand action group, separated by thin vertical divider markup. The add button
            // calls AddFlow, the same handler the empty-list nav item uses.
            builder.AddAttribute(70, "class", "flex flex-row items-center gap-2 app-no-drag-region");
            builder.AddMarkupContent(71, "<div class=\"border-l-1 border-gray-300 h-6\"></div>");
            builder.OpenComponent<PublishMenuButton>(72);
            builder.CloseComponent();

            builder.AddMarkupContent(73, "<div class=\"border-l-1 border-gray-300 h-6\"></div>");
            builder.OpenComponent<FluentButton>(74);
            builder.AddComponentParameter(75, "Appearance", ButtonAppearance.Transparent);
            builder.AddComponentParameter(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddFlow));
            builder.AddComponentParameter(77, "Color", "var(--color-accent)");
            builder.AddComponentParameter(78, "IconStart", (Icon)new Icons.Regular.Size20.Add());
            builder.AddAttribute(79, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(80, "流程");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(81, "<div class=\"border-l-1 border-gray-300 h-6\"></div>");

            builder.OpenComponent<AccountMeunButton>(82);
            builder.CloseComponent();
            builder.AddMarkupContent(83, "<div class=\"border-l-1 border-gray-300 h-6\"></div>");
            builder.OpenComponent<TaskMenuButton>(84);
            builder.CloseComponent();

            builder.OpenComponent<NotificationMenuButton>(86);
            builder.CloseComponent();

            // The person button is placed in the menu's trigger slot. The menu list shows the user
            // name, the language submenu and sign-out.
            builder.OpenComponent<FluentMenu>(88);
            builder.AddAttribute(89, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<FluentButton>(90);
                menu.AddComponentParameter(91, "Appearance", ButtonAppearance.Transparent);
                menu.AddComponentParameter(92, "IconStart", (Icon)new Icons.Regular.Size24.Person());
                menu.AddComponentParameter(93, "Color", "var(--color-accent)");
                menu.AddComponentParameter(94, "slot", "trigger");
                menu.CloseComponent();

                menu.OpenComponent<FluentMenuList>(96);
                menu.AddComponentParameter(97, "Style", "width:200px");
                menu.AddAttribute(98, "ChildContent", (RenderFragment)(list =>
                {
                    list.OpenElement(99, "div");
                    list.AddAttribute(100, "class", "h-12 flex items-center px-2 gap-2");
                    list.OpenComponent<FluentIcon<Icons.Regular.Size24.Person>>(101);
                    list.AddComponentParameter(102, "Value", new Icons.Regular.Size24.Person());
                    list.CloseComponent();
                    list.OpenElement(104, "span");
                    list.AddAttribute(105, "class", "font-semibold select-text");
                    list.AddContent(106, AuthState.User.UserName);
                    list.CloseElement();
                    list.CloseElement();

                    list.OpenComponent<FluentDivider>(108);
                    list.CloseComponent();

                    list.OpenComponent<FluentMenuItem>(110);
                    list.AddComponentParameter(111, "Label", (string)Localizer["action.lang.set"]);
                    list.AddComponentParameter(112, "IconStart", (Icon)new Icons.Regular.Size20.Translate());
                    list.AddAttribute(113, "ChildContent", (RenderFragment)(_ => { }));
                    list.AddAttribute(114, "MenuItems", (RenderFragment)(items =>
                    {
                        items.OpenComponent<FluentMenuItem>(115);
                        // Each language item is checked by comparing EnvironmentState.Language to
                        // its code. Exactly one item is checked only while the language is null,
                        // "en-US" or "zh-CN"; any other value checks none.
                        items.AddComponentParameter(116, "Checked", (bool?)(EnvironmentState.Language == null));
                        items.AddComponentParameter(117, "OnClick", EventCallback.Factory.Create<MenuItemEventArgs>(this, () => SetLanguage(null)));
                        items.AddAttribute(118, "ChildContent", (RenderFragment)(label =>
                        {
                            label.AddContent(119, (string)Localizer["label.auto_detect"]);
                        }));
                        items.CloseComponent();

                        items.OpenComponent<FluentMenuItem>(121);
                        items.AddComponentParameter(122, "Checked", (bool?)(EnvironmentState.Language == "en-US"));
                        items.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MenuItemEventArgs>(this, () => SetLanguage("en-US")));
                        items.AddAttribute(124, "ChildContent", (RenderFragment)(label =>
                        {
                            // The language names come from LocaleLanguage cultures rather than the
                            // localizer, so each language shows its culture display name.
                            label.AddContent(125, LocaleLanguage.GetCulture("en-US").DisplayName);
                        }));
                        items.CloseComponent();

                        items.OpenComponent<FluentMenuItem>(127);
                        items.AddComponentParameter(128, "Checked", (bool?)(EnvironmentState.Language == "zh-CN"));
                        items.AddComponentParameter(129, "OnClick", EventCallback.Factory.Create<MenuItemEventArgs>(this, () => SetLanguage("zh-CN")));
                        items.AddAttribute(130, "ChildContent", (RenderFragment)(label =>
                        {
                            label.AddContent(131, LocaleLanguage.GetCulture("zh-CN").DisplayName);
                        }));
                        items.CloseComponent();
                    }));
                    list.CloseComponent();

                    list.OpenComponent<FluentDivider>(133);
                    list.CloseComponent();

                    list.OpenComponent<FluentMenuItem>(135);
                    list.AddComponentParameter(136, "OnClick", EventCallback.Factory.Create<MenuItemEventArgs>(this, SignOut));
                    list.AddComponentParameter(137, "Label", (string)Localizer["action.signout"]);
                    list.AddComponentParameter(138, "IconStart", (Icon)new Icons.Regular.Size20.SignOut());
                    list.CloseComponent();
                }));
                menu.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(139, "<div class=\"border-l-1 border-gray-300 h-6\"></div>");

            builder.OpenComponent<WindowControlBar>(140);
            // CloseConfirm is set, so closing the window through this bar is routed through a
            // confirmation.
            builder.AddComponentParameter(141, "CloseConfirm", true);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Main area
            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "main flex flex-col w-full overflow-hidden");
            // The 49px height subtraction and top margin match the fixed header's height, keeping
            // page content from sliding under it. If the header's padding, height or border
            // changes, both values must change with it.
            builder.AddAttribute(145, "style", "height:calc(100vh - 49px);margin-top:49px;padding-right:1px");
            builder.OpenComponent<FluentMessageBarProvider>(146);
            builder.AddComponentParameter(147, "Section", "MESSAGES_TOP");
            builder.CloseComponent();

            builder.OpenElement(149, "div");
            builder.AddAttribute(150, "class", "flex flex-row w-full h-full overflow-hidden");

            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "h-full flex flex-col bg-slate-100 border-r-1 border-gray-300");
            builder.OpenComponent<FluentNav>(153);
            builder.AddComponentParameter(154, "Class", "flex flex-col scroll-container");
            builder.AddComponentParameter(155, "Style", "padding-block:2px !important;scrollbar-gutter:auto;");
            builder.AddComponentParameter(156, "BackgroundColor", "var(--color-slate-100)");
            builder.AddComponentParameter(157, "BackgroundColorHover", "var(--color-slate-200)");
            builder.AddComponentParameter(158, "Width", "200px");
            builder.AddAttribute(159, "ChildContent", (RenderFragment)(nav =>
            {
                nav.OpenComponent<FluentNavItem>(160);
                nav.AddComponentParameter(161, "IconRest", (Icon)new Icons.Regular.Size20.ShareScreenPerson());
                nav.AddComponentParameter(162, "Href", "/account");
                nav.AddComponentParameter(163, "Tooltip", (string)Localizer["mtx:nav.accounts"]);
                nav.AddAttribute(164, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenElement(165, "div");
                    item.AddAttribute(166, "class", "flex items-center justify-between gap-1 min-w-0 w-full");
                    item.AddMarkupContent(167, "<span class=\"overflow-hidden\" style=\"max-width:82px\">矩阵账号</span>");
                    // The account badge appears only when the count is above zero, so an empty
                    // matrix shows a plain label.
                    if (TotalAccounts > 0)
                    {
                        item.OpenElement(168, "div");
                        item.AddAttribute(169, "class", BadgeClass);
                        item.AddAttribute(170, "style", BadgeStyle);
                        item.AddContent(171, TotalAccounts);
                        item.CloseElement();
                    }
                    item.CloseElement();
                }));
                nav.CloseComponent();

                nav.OpenComponent<FluentNavItem>(173);
                nav.AddComponentParameter(174, "IconRest", (Icon)new Icons.Regular.Size20.CalendarPlay());
                nav.AddComponentParameter(175, "Href", "/schedule/flow");
                // The two schedule items use fixed literal text for their tooltips and labels
                // rather than localizer keys. Each shows its badge only when its count is above
                // zero.
                nav.AddComponentParameter(176, "Tooltip", "运营计划");
                nav.AddAttribute(177, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenElement(178, "div");
                    item.AddAttribute(179, "class", "flex items-center justify-between gap-1 min-w-0");
                    item.AddMarkupContent(180, "<span class=\"overflow-hidden\" style=\"max-width:82px\">运营计划</span>");
                    if (FlowScheduleTasks > 0)
                    {
                        item.OpenElement(181, "div");
                        item.AddAttribute(182, "class", BadgeClass);
                        item.AddAttribute(183, "style", BadgeStyle);
                        item.AddContent(184, FlowScheduleTasks);
                        item.CloseElement();
                    }
                    item.CloseElement();
                }));
                nav.CloseComponent();

                nav.OpenComponent<FluentNavItem>(186);
                nav.AddComponentParameter(187, "IconRest", (Icon)new Icons.Regular.Size20.CalendarMail());
                nav.AddComponentParameter(188, "Href", "/schedule/post");
                nav.AddComponentParameter(189, "Tooltip", "发布计划");
                nav.AddAttribute(190, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenElement(191, "div");
                    item.AddAttribute(192, "class", "flex items-center justify-between gap-1 min-w-0");
                    item.AddMarkupContent(193, "<span class=\"overflow-hidden\" style=\"max-width:82px\">发布计划</span>");
                    if (PostScheduleTasks > 0)
                    {
                        item.OpenElement(194, "div");
                        item.AddAttribute(195, "class", BadgeClass);
                        item.AddAttribute(196, "style", BadgeStyle);
                        item.AddContent(197, PostScheduleTasks);
                        item.CloseElement();
                    }
                    item.CloseElement();
                }));
                nav.CloseComponent();
                nav.AddMarkupContent(198, "<div class=\"border-t-1 border-gray-200 my-[2px]\"></div>");

                // One nav item per sorted flow. The icon is chosen by PlatformId and the badge
                // shows the business type. The items carry no key, so the diff matches them by
                // position within the loop.
                foreach (Autoflow flow in Flows)
                {
                    nav.OpenComponent<FluentNavItem>(199);
                    nav.AddComponentParameter(200, "IconRest", SocialPlatformIcons.Colored.GetIcon(flow.PlatformId));
                    nav.AddComponentParameter(201, "Href", $"/flow/{flow.Id}");
                    nav.AddComponentParameter(202, "Tooltip", flow.BusinessScope.Name);
                    nav.AddAttribute(203, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenElement(204, "div");
                        item.AddAttribute(205, "class", "flex items-center justify-between gap-1 min-w-0 w-full");
                        item.OpenElement(206, "span");
                        item.AddAttribute(207, "class", "text-nowrap overflow-hidden");
                        item.AddAttribute(208, "style", "max-width:82px");
                        item.AddContent(209, flow.BusinessScope.Name);
                        item.CloseElement();
                        item.OpenElement(211, "div");
                        item.AddAttribute(212, "class", BadgeClass);
                        item.AddAttribute(213, "style", BadgeStyle);
                        item.AddContent(214, flow.BusinessScope.BusinessType.ToString());
                        item.CloseElement();
                        item.CloseElement();
                    }));
                    nav.CloseComponent();
                }

                // With no flows, an item that triggers AddFlow is shown in place of the flow list.
                if (Flows.Count == 0)
                {
                    nav.OpenComponent<FluentNavItem>(215);
                    nav.AddComponentParameter(216, "IconRest", (Icon)new Icons.Regular.Size20.Add());
                    nav.AddComponentParameter(217, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddFlow));
                    nav.AddAttribute(218, "ChildContent", (RenderFragment)(item =>
                    {
                        item.AddMarkupContent(219, "创建运营流程");
                    }));
                    nav.CloseComponent();
                }
                nav.AddMarkupContent(220, "<div class=\"border-t-1 border-gray-200 my-[2px]\"></div>");

                nav.OpenComponent<FluentNavItem>(221);
                nav.AddComponentParameter(222, "IconRest", (Icon)new Icons.Regular.Size20.StoreMicrosoft());
                nav.AddComponentParameter(223, "Href", "/business");
                nav.AddComponentParameter(224, "Tooltip", "业务设置");
                nav.AddAttribute(225, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(226, "业务管理");
                }));
                nav.CloseComponent();

                nav.OpenComponent<FluentNavItem>(228);
                nav.AddComponentParameter(229, "IconRest", (Icon)new Icons.Regular.Size20.ShieldKeyhole());
                nav.AddComponentParameter(230, "Href", "/limit");
                nav.AddComponentParameter(231, "Tooltip", "账号保护");
                nav.AddAttribute(232, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(233, "账号保护");
                }));
                nav.CloseComponent();

                nav.AddMarkupContent(234, "<div class=\"border-t-1 border-gray-200 my-[2px]\"></div>");

                nav.OpenComponent<FluentNavItem>(235);
                nav.AddComponentParameter(236, "IconRest", (Icon)new Icons.Regular.Size20.Bot());
                nav.AddComponentParameter(237, "Href", "/model");
                nav.AddComponentParameter(238, "Tooltip", "大模型");
                nav.AddAttribute(239, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(240, "大模型");
                }));
                nav.CloseComponent();

                nav.OpenComponent<FluentNavItem>(242);
                nav.AddComponentParameter(243, "IconRest", (Icon)new Icons.Regular.Size20.Wifi1());
                nav.AddComponentParameter(244, "Href", "/proxy");
                nav.AddComponentParameter(245, "Tooltip", (string)Localizer["mtx:label.proxy"]);
                nav.AddAttribute(246, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddContent(247, (string)Localizer["mtx:label.proxy"]);
                }));
                nav.CloseComponent();

                nav.AddMarkupContent(248, "<div class=\"border-t-1 border-gray-200 my-[2px]\"></div>");

                nav.OpenComponent<FluentNavItem>(249);
                nav.AddComponentParameter(250, "IconRest", (Icon)new Icons.Regular.Size20.Wrench());
                nav.AddComponentParameter(251, "Href", "/tools");
                nav.AddComponentParameter(252, "Tooltip", "常用工具");
                nav.AddAttribute(253, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(254, "常用工具");
                }));
                nav.CloseComponent();

                nav.AddMarkupContent(255, "<div class=\"border-t-1 border-gray-200 my-[2px]\"></div>");

                nav.OpenComponent<FluentNavItem>(256);
                nav.AddComponentParameter(257, "IconRest", (Icon)new Icons.Regular.Size24.ImageMultiple());
                nav.AddComponentParameter(258, "Href", "/resource");
                nav.AddComponentParameter(259, "Tooltip", (string)Localizer["oss:label.resources"]);
                nav.AddAttribute(260, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddContent(261, (string)Localizer["oss:label.resources"]);
                }));
                nav.CloseComponent();

                // The public resources item appears only for users with the template-management
                // permission. Its sequence numbers are distinct from its neighbors, so toggling it
                // does not disturb the following items.
                if (AuthState.User.HasOneSiteTemplateManagedPermission)
                {
                    nav.OpenComponent<FluentNavItem>(262);
                    nav.AddComponentParameter(263, "IconRest", (Icon)new Icons.Regular.Size20.ImageMultiple());
                    nav.AddComponentParameter(264, "Href", "/resource-public");
                    nav.AddComponentParameter(265, "Tooltip", (string)Localizer["oss:label.resources.public"]);
                    nav.AddAttribute(266, "ChildContent", (RenderFragment)(item =>
                    {
                        item.AddContent(267, (string)Localizer["oss:label.resources.public"]);
                    }));
                    nav.CloseComponent();
                }

                nav.OpenComponent<FluentNavItem>(268);
                nav.AddComponentParameter(269, "IconRest", (Icon)new Icons.Regular.Size20.ContactCardLink());
                nav.AddComponentParameter(270, "Href", "/onesite");
                nav.AddComponentParameter(271, "Tooltip", (string)Localizer["ones:label.onesite"]);
                nav.AddAttribute(272, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddContent(273, (string)Localizer["ones:label.onesite"]);
                }));
                nav.CloseComponent();

                nav.AddMarkupContent(274, "<div class=\"border-t-1 border-gray-200 my-[2px]\"></div>");

                nav.OpenComponent<FluentNavItem>(275);
                nav.AddComponentParameter(276, "IconRest", (Icon)new Icons.Regular.Size20.Settings());
                nav.AddComponentParameter(277, "Href", "/settings");
                nav.AddComponentParameter(278, "Tooltip", (string)Localizer["mtx:label.profile"]);
                nav.AddAttribute(279, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddContent(280, (string)Localizer["mtx:label.profile"]);
                }));
                nav.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Body, the routed page, is placed in a relative, min-size-zero container so pages can
            // scroll inside it. TraceConsoleWindow is rendered as a sibling in the same column.
            builder.OpenElement(282, "div");
            builder.AddAttribute(283, "class", "h-full w-full flex-1 flex flex-col min-w-0 min-h-0 relative");
            builder.OpenElement(284, "div");
            builder.AddAttribute(285, "class", "h-full w-full min-h-0 relative");
            builder.AddContent(286, Body);
            builder.CloseElement();

            builder.OpenComponent<TraceConsoleWindow>(288);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
