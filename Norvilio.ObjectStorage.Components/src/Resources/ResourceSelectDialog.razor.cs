/*
 * Backs a dialog for choosing stored resources of one storage type, optionally narrowed by media
 * type, file extension and a category filter. On initialization the filter takes the caller's
 * category, and a watch on the state's resource list calls ReloadResources, which rebuilds Items
 * from the state through those narrowing steps. Changing the category replaces the filter, reloads
 * and clears the multi-selection. Confirming passes the selection to the caller's optional async
 * Action and then closes with it, while cancelling closes without a result.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Norvilio.Identity;
using SourceGeneration.ChangeTracking;

namespace Norvilio.ObjectStorage.Components.Resources;

public partial class ResourceSelectDialog
{
    [CascadingParameter]
    public required IDialogInstance DialogInstance { get; set; }

    [Parameter]
    public SelectParameters Content { get; set; } = new();

    private ResourceFilter _filter = new();
    private IReadOnlyList<OssResource> Items = [];
    private bool IsProcessing = false;

    private IEnumerable<OssResource> SelectedItems = [];
    private OssResource? SelectedItem;

    [Inject]
    private AuthState AuthState { get; set; } = null!;

    [Inject]
    private ObjectStorageState State { get; set; } = null!;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    private void ReloadResources()
    {
        IEnumerable<OssResource> data = State.GetResources( Content.ResourceType );
        if ( Content.MediaType.HasValue)
        {
            data = data.Where( x => x.Content.MediaType == Content.MediaType.Value );
        }
        if ( Content.Accept is not null )
        {
            // Extensions are compared with Path.GetExtension output, which keeps the leading dot,
            // so entries need one: Accept ".png, .jpg" matches "a.PNG", but "png" matches nothing.
            var extensions = Content.Accept.Split( ',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries );
            data = data.Where( x =>
            {
                var fileExt = Path.GetExtension( x.Content.FileName );
                return extensions.Contains( fileExt, StringComparer.OrdinalIgnoreCase );
            } );
        }

        Items = _filter.Apply( data );
    }

    protected override void OnInitialized()
    {
        _filter = new() { CategoryId = Content.SelectedCategoryId };
        // Items is only refilled through this watch callback and through SelectedCategoryChanged.
        Watch( State, x => x.GetResources( Content.ResourceType ), _ => ReloadResources(), ChangeTrackingScope.Always );
    }

    /// <summary>
    /// Runs the caller's action, if any, on the chosen resources, then closes with them.
    /// </summary>
    private async Task Ok()
    {
        // In single mode the list holds SelectedItem as it is, so Ok relies on an item having been
        // chosen.
        List<OssResource> items = Content.Multiple ? [.. SelectedItems] : [SelectedItem!];
        if ( Content.Action is not null )
        {
            IsProcessing = true;
            try
            {
                await Content.Action( items );
            }
            catch ( Exception ex )
            {
                // A failing action shows its message under the button's label and returns before
                // closing, so the dialog stays open for another try, and finally still clears
                // IsProcessing.
                Dispatcher.NotifyError( Content.ConfirmButtonText ?? Localizer["action.ok"], ex.Message );
                return;
            }
            finally
            {
                IsProcessing = false;
            }
        }
        await DialogInstance.CloseAsync<IEnumerable<OssResource>>( items );
    }

    private void SelectedCategoryChanged( ResourceFilter filter )
    {
        _filter = filter;
        ReloadResources();
        // Only the multi-selection is cleared here, and SelectedItem is kept.
        SelectedItems = [];
    }

    public Task Cancel()
    {
        return DialogInstance.CancelAsync();
    }

    private class Category
    {
        public required string Id;
        public required string Name;
    }

    public class SelectParameters
    {
        public OssResourceStorageType ResourceType { get; set; }
        public long? SelectedCategoryId { get; set; }
        public string? ConfirmButtonText { get; set; }
        public bool HiddenCategoryList { get; set; } = false;
        public bool Multiple { get; set; } = false;
        public OssMediaType? MediaType { get; set; }
        public string? Accept { get; set; }
        public Func<List<OssResource>, Task>? Action { get; set; }
    }
}
