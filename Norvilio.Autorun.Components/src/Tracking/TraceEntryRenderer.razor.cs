/*
 * Blazor component for one trace entry. It re-renders when the entry's content changes, but only
 * if the entry was Active when the component initialized. _updatable records that subscription so
 * Dispose removes only what was added. Links open through Lantern.Shell, and failures go to the
 * OpenExcetion callback.
 */
using System;
using Norvilio.MatrixFramework.Flow.Tracking;
using Norvilio.MatrixFramework.Tracking;
using Norvilio.Tracer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Tracking;

public partial class TraceEntryRenderer : ComponentBase, IDisposable
{
    [Parameter]
    public TraceEntry Entry { get; set; } = null!;

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public bool DebugMode { get; set; }

    bool _updatable = false;

    protected override void OnInitialized()
    {
        // Status is checked once. An entry that becomes Active later is never subscribed, and one
        // that finishes stays subscribed until Dispose.
        if (Entry.Status == TraceStatus.Active)
        {
            _updatable = true;
            Entry.ContentChanged += OnTraceUpdated;
        }
    }

    private void OnTraceUpdated()
    {
        // InvokeAsync marshals StateHasChanged onto the renderer's dispatcher, since the event
        // does not come from rendering. The returned task is discarded.
        _ = InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        // Unsubscribes only when OnInitialized subscribed, keeping the two steps paired.
        if (_updatable)
        {

            Entry.ContentChanged -= OnTraceUpdated;
        }
    }

    void OpenUrl(string? url)
    {
        if (url is null)
        {
            return;
        }
        // Any failure while opening the link is passed to OpenExcetion, so a click never throws into rendering.
        try
        {
            Lantern.Shell.Open(url);
        }
        catch (Exception ex) { _ = OpenExcetion.InvokeAsync(ex); }
    }

    [Parameter]
    public EventCallback<Exception> OpenExcetion { get; set; }


    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;
}
