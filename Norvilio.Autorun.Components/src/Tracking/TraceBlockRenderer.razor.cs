/*
 * Blazor component that shows a TraceBlock as a flat, virtualized list. On init it flattens the
 * block and subscribes to EntryAdded and ContentChanged, and both events end in Update. Unless the
 * pool runs in Server mode, Update goes through a 400 ms debounce. It then rebuilds the flat list
 * and asks Virtualize to refresh on the component's dispatcher. Dispose sets _disposed,
 * unsubscribes and disposes the limiter. A debounced callback that is still pending checks
 * _disposed and does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Norvilio.MatrixFramework.Pool;
using Norvilio.Tracer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Welrevel.Extensions;

namespace Norvilio.Autorun.Components.Tracking;

public partial class TraceBlockRenderer : ComponentBase, IDisposable
{
    private readonly RateLimiter _rateLimiter = RateLimiter.Debounce(400, executeImmediateAfterIdle: false);

    [Parameter]
    public TraceBlock Block { get; set; } = null!;

    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// 是否自动滚动到最底部
    /// </summary>
    [Parameter]
    public bool AutoScroll { get; set; }

    [Parameter]
    public bool DebugMode { get; set; }

    /// <summary>
    /// Holds the flattened snapshot. Reload replaces the list as a whole instead of editing it in
    /// place.
    /// </summary>
    List<FlatTraceEntry> Entires = new List<FlatTraceEntry>();

    [Inject]
    MatrixPoolState Pool { get; set; } = null!;

    [Inject]
    IDialogService DialogService { get; set; } = null!;

    [Inject]
    IJSRuntime Js { get; set; } = null!;

    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    private void Reload()
    {
        Entires = FlattenEntries();
    }

    protected override void OnInitialized()
    {
        Reload();
        // These handlers must be removed in Dispose, or the block would keep this component alive
        // and keep calling it.
        Block.EntryAdded += EntryAdded;
        Block.ContentChanged += Update;

    }

    bool _disposed;
    public void Dispose()
    {
        // Set first, so a debounced refresh already queued sees the flag and skips Reload and the
        // Virtualize call.
        _disposed = true;
        Block.EntryAdded -= EntryAdded;
        Block.ContentChanged -= Update;
        _rateLimiter.Dispose();
    }

    void EntryAdded(TraceEntry entry)
    {
        Update();
    }
 
    Task ShowException(Exception exception)
    {
        if (exception is null)
        {
            return Task.CompletedTask;
        }
        // The dialog is not awaited, so ShowException returns a completed task at once.
        _ = DialogService.ShowDialogAsync<ExceptionDetailDialog>(options =>
         {
             options.Header.Title = "异常详情";
             options.Width = "1100px";
             options.Parameters.Add("Content", exception);

         });
        return Task.CompletedTask;
    }

    private void Update()
    {
        // 不是应用程序模式不需要刷新
        if (Pool.RunMode == MatrixFramework.RunMode.Server)
        {
            return;
        }
        // 短时高频的新增日志会产生大量 UI 刷新，通过合并请求将刷新频率限制为 400ms 一次
        _rateLimiter.Invoke(async () =>
         {
             if (_disposed)
             {
                 return;
             }
             Reload();
             // InvokeAsync runs the refresh through the component's dispatcher, because the
             // debounced callback is not called from a render.
             await InvokeAsync(Virtualize.RefreshDataAsync);
         });
    }


    List<FlatTraceEntry> FlattenEntries()
    {
        // Flattens two levels only: each top-level entry, then its direct children, and nothing
        // deeper. For A with children B and C this yields A(false,false), B(true,false),
        // C(true,true); only the last child has the third flag set.
        var children = Block.Entries;
        var result = new List<FlatTraceEntry>(Block.Entries.Count);
        foreach (var entry in children)
        {
            // 父级也是一个平面元素，但不带缩进标记
            result.Add(new FlatTraceEntry(entry, false, false));
            var i = 0;
            foreach (var c in entry.Entries)
            {
                result.Add(new FlatTraceEntry(c, true, i == entry.Entries.Count - 1));
                i++;
            }
        }
        return result;
    }

    Virtualize<FlatTraceEntry> Virtualize;

    ElementReference LogContainer;

}
