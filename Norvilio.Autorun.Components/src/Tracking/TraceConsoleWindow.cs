/*
 * Shows a trace console as a Blazor component that lists the trace blocks published by an injected
 * TraceConsole and renders the selected one through TraceBlockRenderer. On initialization it
 * copies the console's existing entries and subscribes to its EntryAdded and StatusChanged events;
 * Dispose removes both handlers. Those handlers and the header buttons change the selected block
 * and the window state (Min, Normal, FullScreen) and the pin flag. UpdateState turns state and pin
 * into the outer CSS class and inline style, so every change to State or Pin must be followed by
 * it. BuildRenderTree then builds the header, the toolbar and, outside Min, the body with a block
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norvilio.Components;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow.Tracking;
using Norvilio.MatrixFramework.Tracking;
using Norvilio.Tracer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Filled;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;
using Microsoft.JSInterop;

namespace Norvilio.Autorun.Components.Tracking;

public partial class TraceConsoleWindow : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime Js { get; set; }
    private IJSObjectReference? _dragModule;
    private bool _initialized;
    [Inject] private AuthState Auth { get; set; }
    [Inject] private MatrixOptions Options { get; set; }
    [Inject] private TraceConsole Console { get; set; }
    [Inject] private IStringLocalizer Localizer { get; set; }
    /// <summary>
    /// Local copy of the console's blocks, newest first for blocks that arrive through EntryAdded;
    /// the header count, the body and the side list all read from it.
    /// </summary>
    private List<TraceBlock> Blocks = [];
    /// <summary>
    /// Block shown in the body and highlighted in the side list; null only when there are no
    /// blocks, and the body then shows an empty-state message instead of a renderer.
    /// </summary>
    private TraceBlock? CurrentBlock = null;
    /// <summary>
    /// The window starts collapsed; the header keeps this state until a new entry, a block going to
    /// Running or the expand button opens it.
    /// </summary>
    private WindowState State = WindowState.Min;
    private bool Pin = false;
    private bool AutoScroll = true;
    private string OuterClass = string.Empty;
    private string OuterStyle = string.Empty;
    /// <summary>
    /// Passed through to TraceBlockRenderer on every render; it is set once in OnInitialized and
    /// not recalculated afterwards.
    /// </summary>
    private bool DebugMode;

    /// <summary>
    /// Recalculated on each render over all blocks, so the header text follows status changes
    /// without keeping a separate counter.
    /// </summary>
    private int RunningCount() => Blocks.Count(x => x.Status == TraceStatus.Running);

    protected override void OnInitialized()
    {
        // Debug output is shown when the options turn it on or when the signed-in user is an
        // internal user; either one is enough.
        DebugMode = Options.DebugMode || Auth.User.IsInternalUser;
        // Runs before the first render so that OuterClass and OuterStyle, which start empty,
        // already hold the layout for the initial Min, unpinned state.
        UpdateState();

        // Blocks that existed before this component was created are taken as they are, in the
        // console's own order, before the handlers are attached.
        Blocks.AddRange(Console.Entries);
        // Selects the first existing block, or leaves the selection null when the console has no
        // entries yet.
        CurrentBlock = Blocks.FirstOrDefault();

        // Subscribing after the copy means an entry raised during the copy would not be added
        // twice by the handler.
        Console.EntryAdded += EntryAdded;
        Console.StatusChanged += StatusChanged;
    }

    public void Dispose()
    {
        // Detaching both handlers stops the console from calling StateHasChanged on this component
        // after it has been removed from the page.
        Console.EntryAdded -= EntryAdded;
        Console.StatusChanged -= StatusChanged;
    }

    private void TabChange(TraceBlock block)
    {
        // Only changes the selection; the event callback that calls this method triggers the
        // re-render, and the keyed TraceBlockRenderer is then rebuilt for the new block.
        CurrentBlock = block;
    }

    private void SetAutoScroll(bool enable)
    {
        AutoScroll = enable;
    }


    /// <summary>
    /// This can be raised by the console outside the renderer's context, so the whole update goes
    /// through InvokeAsync to run on the component's dispatcher. New entries go to the front of the
    /// list and are selected at once.
    /// </summary>
    private async void EntryAdded(TraceBlock entry)
    {
        // The body lambda is async because SetState returns a Task, although that Task is already
        // completed when it returns.
        await InvokeAsync(async () =>
        {
            Blocks.Insert(0, entry);
            CurrentBlock = entry;

            // Only a collapsed window is opened; a window already in Normal or FullScreen keeps
            // its current size.
            if (State == WindowState.Min)
            {
                await SetState(WindowState.Normal);
            }

            // Needed because this update comes from a console event and not from a UI event, so
            // Blazor would not re-render on its own.
            StateHasChanged();
        });
    }

    /// <summary>
    /// Raised for any status change; only a change to Running moves the selection and opens a
    /// collapsed window, while other statuses only cause a redraw so the spinners and the running
    /// count update.
    /// </summary>
    private async void StatusChanged(TraceBlock entry)
    {
        if (entry.Status == TraceStatus.Running)
        {
            CurrentBlock = entry;
            if (State == WindowState.Min)
            {
                await SetState(WindowState.Normal);
            }
        }

        // The redraw goes through InvokeAsync because the event can be raised outside the
        // renderer's context; the selection and state changes above happen before that call.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Pinning toggles between a full-width docked layout and a floating centered panel;
    /// UpdateState has to run again because the CSS strings are only derived there.
    /// </summary>
    private void SetPin(bool pin)
    {
        Pin = pin;
        UpdateState();
    }

    /// <summary>
    /// Returns a completed Task so it fits both the awaited calls in the event handlers and the
    /// Task-returning lambdas given to EventCallback.Factory.Create.
    /// </summary>
    private Task SetState(WindowState state)
    {
        State = state;
        UpdateState();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Derives OuterClass and OuterStyle from State and Pin. FullScreen ignores Pin, but Pin is
    /// kept, so going back to Normal restores the docked or floating layout that was chosen before.
    /// </summary>
    private void UpdateState()
    {
        switch (State)
        {
            // Pinned and collapsed, the window is a full-width strip with a top border; unpinned,
            // it is a fixed 400px-wide rounded bar.
            case WindowState.Min:
                if (Pin)
                {
                    OuterClass = "border-t-1 border-gray-300";
                    OuterStyle = "width:100%;";
                }
                else
                {
                    OuterClass = "h-12 fixed bg-slate-200 rounded-full shadow-slate-500 shadow-lg border-1 border-slate-400";
                    // left:50% with translateX(-50%) centers the floating bar: in a 1200px
                    // viewport the 400px bar starts at x=600 and is shifted back 200px, so it
                    // spans 400 to 800, 40px above the bottom.
                    OuterStyle = "width:400px;left:50%;bottom:40px;transform:translateX(-50%)";
                }
                break;

            case WindowState.Normal:
                if (Pin)
                {
                    OuterClass = "min-h-75 h-75 border-t-1 border-gray-300";
                    OuterStyle = "width:100%;";
                }
                else
                {
                    OuterClass = "fixed min-h-75 h-75 rounded-lg shadow-slate-500 shadow-lg border-1 border-accent";
                    // The same centering as the collapsed bar, with a 900px width and the fixed
                    // h-75 height from the class.
                    OuterStyle = "width:900px;left:50%;bottom:40px;transform:translateX(-50%)";
                }


                break;

            // Fills the positioned parent and covers the page underneath it with the background
            // color.
            case WindowState.FullScreen:
                OuterClass = "absolute h-full bg-background";
                OuterStyle = "width:100%";
                break;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // OuterClass and OuterStyle are appended to fixed base classes, so any layout change has
        // to go through UpdateState to take effect.
        builder.AddAttribute(1, "class", "console-window flex flex-col overflow-hidden " + OuterClass);
        builder.AddAttribute(2, "style", "z-index:9;" + OuterStyle);
        builder.AddMarkupContent(3, """
        <style>
            .console-window fluent-button {
                font-size: 13.5px;
            }

                .console-window fluent-button::part(start) {
                    margin-right: 8px;
                }

                .console-window fluent-button::part(control) {
                    padding-inline: 8px;
                }

    </style>
    """);

        // Computed once per render and used to choose one of three header variants.
        var runningCount = RunningCount();
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex items-center gap-1 px-4 w-full h-12 min-h-12 bg-slate-100 " + (State == WindowState.Min ? null : "border-b-1 border-gray-300"));

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "window-header flex h-full items-center gap-3 flex-1");

        // Exactly one running block: the header shows the selected block. If the user has selected
        // a different block, that block's label is shown, with a spinner only if that block is
        // itself running.
        if (runningCount == 1 && CurrentBlock != null)
        {
            // Only autoflow blocks carry a flow with a platform id, so only they get a platform
            // icon in the header.
            if (CurrentBlock is AutoflowTraceBlock flowBlock)
            {
                builder.OpenComponent<FluentIcon<Microsoft.FluentUI.AspNetCore.Components.Icon>>(8);
                builder.AddComponentParameter(9, "Class", "w-6 h-6");
                builder.AddComponentParameter(10, "Icon", SocialPlatformIcons.Colored.GetIcon(flowBlock.Flow.PlatformId));
                builder.CloseComponent();
            }

            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "text-[15px] font-semibold whitespace-nowrap");
            builder.AddContent(13, CurrentBlock.Label);
            builder.CloseElement();

            if (CurrentBlock.Status == TraceStatus.Running)
            {
                builder.OpenElement(14, "span");
                // When collapsed, this text is limited to max-w-40 and clipped so it fits in the
                // 400px bar.
                builder.AddAttribute(15, "class", "text-sm text-text whitespace-nowrap " + (State == WindowState.Min ? "overflow-hidden max-w-40" : string.Empty));
                builder.AddContent(16, "正在运行");
                builder.CloseElement();

                builder.AddMarkupContent(17, "\r\n                        ");
                builder.OpenComponent<FluentSpinner>(18);
                builder.AddComponentParameter(19, "Class", "w-3 h-3");
                builder.CloseComponent();
            }
        }
        else if (runningCount > 1)
        {
            // Several blocks running: the header shows a generic title with the running count
            // instead of a single label, e.g. 3 for three running blocks.
            builder.AddMarkupContent(20, "<span class=\"text-[15px] text-text font-semibold\">执行输出</span>\r\n                    ");
            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "class", "text-sm text-text");
            builder.AddContent(23, runningCount);
            builder.AddMarkupContent(24, " 个任务正在运行");
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n                    ");
            builder.OpenComponent<FluentSpinner>(26);
            builder.AddComponentParameter(27, "Class", "w-3 h-3");
            builder.CloseComponent();
        }
        else
        {
            // No block running, or a single one with no selection: the generic title only, with an
            // idle hint added while collapsed.
            builder.AddMarkupContent(28, "<span class=\"text-[15px] text-text font-semibold\">执行输出</span>");
            if (State == WindowState.Min)
            {
                builder.AddMarkupContent(29, "<span class=\"text-muted\">当前没有在运行的任务</span>");
            }
        }

        builder.CloseElement();

        builder.AddMarkupContent(30, "\r\n\r\n            ");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "flex items-center shrink-0");

        // Auto-scroll controls appear only when the body is visible; the value goes to
        // TraceBlockRenderer as the AutoScroll parameter.
        if (State != WindowState.Min)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "flex items-center gap-2");
            builder.AddAttribute(35, "style", "margin-right:10px");
            builder.OpenComponent<FluentSwitch>(36);
            builder.AddComponentParameter(37, "Value", AutoScroll);
            builder.AddComponentParameter(38, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, SetAutoScroll));
            builder.CloseComponent();
            builder.AddMarkupContent(39, "\r\n                        ");
            builder.OpenElement(40, "span");
            builder.AddAttribute(41, "class", "cursor-pointer");
            builder.AddAttribute(42, "style", "font-size:13.5px;color:var(--colorBrandForeground1)");
            // The label next to the switch toggles the same field, so clicking either the switch
            // or its text flips auto-scroll.
            builder.AddAttribute(43, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                AutoScroll = !AutoScroll;
            }));
            builder.AddMarkupContent(44, "自动滚动");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Pin and full-screen actions are offered only in Normal; full screen offers only the
        // restore action, and Min offers neither.
        if (State == WindowState.Normal)
        {
            if (Pin)
            {
                builder.OpenComponent<FluentButton>(45);
                builder.AddComponentParameter(46, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPin(false)));
                // StopPropagation keeps each button's click from bubbling to the elements that
                // contain the header.
                builder.AddComponentParameter(47, "StopPropagation", true);
                builder.AddComponentParameter(48, "BackgroundColor", "transparent");
                builder.AddComponentParameter(49, "Appearance", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonAppearance?>(Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Default));
                builder.AddComponentParameter(50, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.PinOff());
                builder.AddAttribute(51, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
                {
                    __builder2.AddMarkupContent(52, "浮动");
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<FluentButton>(53);
                builder.AddComponentParameter(54, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPin(true)));
                builder.AddComponentParameter(55, "StopPropagation", true);
                builder.AddComponentParameter(56, "BackgroundColor", "transparent");
                builder.AddComponentParameter(57, "Appearance", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonAppearance?>(Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Default));
                builder.AddComponentParameter(58, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.Pin());
                builder.AddAttribute(59, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
                {
                    __builder2.AddMarkupContent(60, "固定");
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<FluentButton>(61);
            builder.AddComponentParameter(62, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => SetState(WindowState.FullScreen)));
            builder.AddComponentParameter(63, "StopPropagation", true);
            builder.AddComponentParameter(64, "BackgroundColor", "transparent");
            builder.AddComponentParameter(65, "Appearance", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonAppearance?>(Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Default));
            builder.AddComponentParameter(66, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.FullScreenMaximize());
            builder.AddAttribute(67, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.AddMarkupContent(68, "全屏");
            }));
            builder.CloseComponent();
        }
        else if (State == WindowState.FullScreen)
        {
            builder.OpenComponent<FluentButton>(69);
            builder.AddComponentParameter(70, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => SetState(WindowState.Normal)));
            builder.AddComponentParameter(71, "StopPropagation", true);
            builder.AddComponentParameter(72, "BackgroundColor", "transparent");
            builder.AddComponentParameter(73, "Appearance", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonAppearance?>(Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Default));
            builder.AddComponentParameter(74, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.FullScreenMinimize());
            builder.AddAttribute(75, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.AddMarkupContent(76, "还原");
            }));
            builder.CloseComponent();
        }

        // The last button collapses any open window to Min, or opens a collapsed window to Normal;
        // it never goes straight to FullScreen.
        if (State != WindowState.Min)
        {
            builder.OpenComponent<FluentButton>(77);
            builder.AddComponentParameter(78, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => SetState(WindowState.Min)));
            builder.AddComponentParameter(79, "StopPropagation", true);
            builder.AddComponentParameter(80, "BackgroundColor", "transparent");
            builder.AddComponentParameter(81, "Appearance", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonAppearance?>(Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Default));
            builder.AddComponentParameter(82, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.ChevronDown());
            builder.AddAttribute(83, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.AddMarkupContent(84, "折叠");
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<FluentButton>(85);
            builder.AddComponentParameter(86, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => SetState(WindowState.Normal)));
            builder.AddComponentParameter(87, "StopPropagation", true);
            builder.AddComponentParameter(88, "BackgroundColor", "transparent");
            builder.AddComponentParameter(89, "Appearance", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonAppearance?>(Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Default));
            builder.AddComponentParameter(90, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.ChevronDoubleUp());
            builder.AddAttribute(91, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.AddMarkupContent(92, "展开");
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        // The body is built only for Normal and FullScreen; collapsing removes it, and the
        // renderer is created again when the window opens.
        if (State != WindowState.Min)
        {
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "flex w-full h-full pb-2 pl-1 min-h-0 bg-slate-50");
            if (CurrentBlock == null)
            {
                builder.AddMarkupContent(95, "<div class=\"flex items-center justify-center w-full h-full h-9\"><span class=\"text-base text-muted\">当前没有正在运行的任务</span></div>");
            }
            else
            {
                // The renderer fills the remaining width, with the block list to its right when
                // there is one.
                builder.OpenComponent<TraceBlockRenderer>(96);
                builder.AddComponentParameter(97, "AutoScroll", AutoScroll);
                builder.AddComponentParameter(98, "Class", "flex-1");
                builder.AddComponentParameter(99, "Block", CurrentBlock);
                builder.AddComponentParameter(100, "DebugMode", DebugMode);
                // Keyed by TraceId so that selecting another block replaces the renderer instead
                // of reusing an instance that still holds the previous block's state.
                builder.SetKey(CurrentBlock.TraceId);
                builder.CloseComponent();

                // The side list is shown only with two or more blocks; a single block is shown
                // alone without a list.
                if (Blocks.Count > 1)
                {
                    // Blocks are grouped by type: autoflow blocks are listed first, then task
                    // blocks, each group keeping the newest-first order of Blocks. Blocks of any
                    // other TraceBlock type are not listed.
                    var autoflowBlocks = Blocks.OfType<AutoflowTraceBlock>().ToList();
                    var taskBlocks = Blocks.OfType<TaskTraceBlock>().ToList();
                    builder.OpenElement(101, "div");
                    builder.AddAttribute(102, "class", "shrink-0 w-45 flex flex-col h-full border-l-1 border-gray-300 gap-1 p-2 scroll-container");
                    foreach (var block in autoflowBlocks)
                    {
                        builder.OpenElement(103, "div");
                        // The selected row is found with == against CurrentBlock and gets a darker
                        // background.
                        builder.AddAttribute(104, "class", "flex items-center px-2 gap-2 cursor-pointer whitespace-nowrap overflow-hidden rounded-md h-8 min-h-8 " + (CurrentBlock == block ? "bg-slate-300" : ""));
                        // The lambda captures this iteration's block, since a foreach variable is
                        // new on each pass, so each row selects its own block.
                        builder.AddAttribute(105, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            TabChange(block);
                        }));
                        builder.OpenElement(106, "div");
                        builder.AddAttribute(107, "class", "flex items-center gap-2 overflow-hidden flex-1");
                        builder.OpenComponent<FluentIcon<Microsoft.FluentUI.AspNetCore.Components.Icon>>(108);
                        builder.AddComponentParameter(109, "Class", "w-5 h-5 shrink-0");
                        builder.AddComponentParameter(110, "Style", "display:flex");
                        builder.AddComponentParameter(111, "Icon", SocialPlatformIcons.Colored.GetIcon(block.Flow.PlatformId));
                        builder.CloseComponent();
                        builder.AddMarkupContent(112, "\r\n                                        ");
                        builder.OpenElement(113, "span");
                        builder.AddAttribute(114, "class", "overflow-hidden text-sm text-foregournd");
                        builder.AddContent(115, block.Label);
                        builder.CloseElement();
                        builder.CloseElement();
                        if (block.Status == TraceStatus.Running)
                        {
                            builder.OpenComponent<FluentSpinner>(116);
                            builder.AddComponentParameter(117, "Class", "shrink-0 w-3 h-3");
                            builder.CloseComponent();
                        }
                        builder.CloseElement();
                    }
                    // The divider is drawn only when both groups have rows, so it never appears at
                    // the top or bottom of the list.
                    if (taskBlocks.Count > 0 && autoflowBlocks.Count > 0)
                    {
                        builder.AddMarkupContent(118, "<div class=\"border-t-1 border-gray-200\"></div>");
                    }
                    foreach (var block in taskBlocks)
                    {
                        builder.OpenElement(119, "div");
                        builder.AddAttribute(120, "class", "flex items-center px-2 gap-2 cursor-pointer whitespace-nowrap overflow-hidden rounded-md h-8 min-h-8 " + (CurrentBlock == block ? "bg-slate-300" : ""));
                        builder.AddAttribute(121, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            TabChange(block);
                        }));
                        builder.OpenElement(122, "div");
                        builder.AddAttribute(123, "class", "flex items-center gap-2 overflow-hidden flex-1");
                        builder.OpenElement(124, "span");
                        builder.AddAttribute(125, "class", "overflow-hidden text-sm text-foregournd");
                        builder.AddContent(126, block.Label);
                        builder.CloseElement();
                        builder.CloseElement();
                        // Task rows have no platform icon; like autoflow rows, they show a spinner
                        // only while running.
                        if (block.Status == TraceStatus.Running)
                        {
                            builder.OpenComponent<FluentSpinner>(127);
                            builder.AddComponentParameter(128, "Class", "shrink-0 w-3 h-3");
                            builder.CloseComponent();
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Stored as a byte. Only UpdateState and the header conditions read it, and both handle all
    /// three values.
    /// </summary>
    private enum WindowState : byte
    {
        Min = 0,
        Normal = 1,
        FullScreen = 2,
    }
}
