/*
 * Keeps a local copy of the business scopes held in the shared manager state and offers a dialog
 * for creating a new one. OnInitialized sets a flag from the user's subscription and registers a
 * watch that refreshes the list whenever the manager's collection changes.
 */
using Lantern.DependencyInjection;
using Microsoft.Extensions.Localization;
using Norvilio.Components;
using Microsoft.AspNetCore.Components;
using Norvilio.Tracer;
using Norvilio.Identity;
using Microsoft.FluentUI.AspNetCore.Components;
using SourceGeneration.ChangeTracking;
using Norvilio.MatrixFramework.Business;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Business
{
    public partial class BusinessScopeView : StateComponentBase
    {
        private List<BusinessScope> Items;

        private bool Disabled;

        protected override void OnInitialized()
        {
            // Computed once at initialization, so a subscription change afterwards is not
            // reflected until the component initializes again.
            Disabled = !Auth.User.HasAvailableSubscription();
            this.Watch<BusinessScopeManager, ChangeTrackingList<BusinessScope>>(State,
                x => x.BusinessScopes,
                x =>
                {
                    // ToList builds a new list on each change, so rendering works on its own copy
                    // rather than on the tracked collection.
                    Items = x.ToList();
                });

        }

        private Task Add()
        {
            // The dialog task is not awaited, so Add completes at once and the dialog's result is
            // not read here.
            DialogService.ShowDialogAsync<BusinessScopeCreateDialog>(
                options =>
                {
                    options.Header.Title = "添加业务";
                    options.Width = "1000px";
                    options.Modal = true;
                });
            return Task.CompletedTask;
        }
    }
}
