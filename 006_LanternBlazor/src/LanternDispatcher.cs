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
    }

}
