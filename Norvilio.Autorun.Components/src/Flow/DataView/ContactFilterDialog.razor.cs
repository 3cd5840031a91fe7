/*
 * Backs a dialog that edits a contact filter for a flow: it starts from a working filter and the
 * flow's platform support flags, applies edits to that working filter, and closes with it as the
 * result.
 */
using System.Text.Json;
using Norvilio.Autorun.Components.Shared;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Posting;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.DataView;

public partial class ContactFilterDialog
{
    [Parameter]
    public DataFilterDialogOptions Content { get; set; }

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    private ContactFilterOptions Filter;
    private MatrixPlatformApiSupports PlatformSupports;

    public bool IsBusiness { get; set; }

    protected override void OnInitialized()
    {
        PlatformSupports = Content.Flow.PlatformSupports;
        // A copy of the incoming filter is edited, so closing without OK leaves the caller's as it
        // was. With no incoming filter, start from an empty one so the menus always have something
        // to bind to.
        Filter = Content.FilterOptions is { } options ? JsonSerializer.Deserialize<ContactFilterOptions>(JsonSerializer.Serialize(options))! : new ContactFilterOptions();
        // Run once before any edit, matching the refresh that UpdateAsync performs after each
        // change.
        Filter.UpdateFilterProperties();
        // Only TargetRole.Business gives true; any other role, including the default value, gives
        // false.
        IsBusiness = Content.TargetRole == TargetRole.Business;
    }

    /// <summary>
    /// Runs synchronously despite its name: the edit is applied to the working filter, then its
    /// properties are refreshed.
    /// </summary>
    private void UpdateAsync(Action<ContactFilterOptions> action)
    {
        action(Filter);
        Filter.UpdateFilterProperties();
    }

    /// <summary>
    /// Acts on the working filter only, and no property refresh follows, unlike UpdateAsync.
    /// </summary>
    private void Reset()
    {
        Filter.Reset();
    }

    private void Remove(string property)
    {
        Filter.RemoveFilterProperty(property);
    }

    private Task Confirm()
    {
        // Only this method hands the edited working filter back as the dialog result.
        return DialogInstance.CloseAsync(Filter);
    }

    #region DataFilterDialogOptions
    /// <summary>
    /// Passed in as Content: Flow is required, while a null FilterOptions makes the dialog start
    /// from an empty filter.
    /// </summary>
    public sealed class DataFilterDialogOptions
    {
        public required Autoflow Flow { get; init; }
        public TargetRole TargetRole { get; init; }
        public ContactFilterOptions FilterOptions { get; init; }
    }
    #endregion
}
