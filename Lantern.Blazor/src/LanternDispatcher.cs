/*
 * Adapts Blazor's Dispatcher to Avalonia's UI thread so component rendering and event handling run
 * on the thread that owns the window. Each InvokeAsync runs the work item inline when the caller
 * is already on the UI thread, and otherwise queues it through Avalonia's UIThread.InvokeAsync,
 * returning a Task on either path.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView;
using System;
using System.Threading.Tasks;

namespace Lantern.Blazor
{
    internal class LanternDispatcher : Dispatcher
    {
        public override bool CheckAccess()
        {
            return Avalonia.Threading.Dispatcher.UIThread.CheckAccess();
        }

        public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem)
        {
            if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                return workItem();
            }
            return Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(workItem);
        }

        public override Task InvokeAsync(Action workItem)
        {
            if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                // Run inline, an action that throws raises the exception to the caller directly
                // instead of returning a faulted task.
                workItem();
                return Task.CompletedTask;
            }
            // GetTask turns Avalonia's DispatcherOperation into a Task the Blazor renderer can
            // await.
            return Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(workItem).GetTask();
        }

        public override Task InvokeAsync(Func<Task> workItem)
        {
            if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                return workItem();
            }
            return Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(workItem);
        }

        public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem)
        {
            if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                return Task.FromResult(workItem());
            }
            return Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(workItem).GetTask();
        }
    }

}
