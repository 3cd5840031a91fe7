/*
 * Renders the object-storage resource page for one storage type, using the shared
 * ObjectStorageState as the source of all data and changes. Until that state reports the type as
 * loaded, the page shows only a spinner. Once loaded, it shows a toolbar, a category list and a
 * grid of resource cards. The category list reports a ResourceFilter, which is stored and applied
 * to the state's resources to give the cards in Items. A watch set up at initialization recomputes
 * Items whenever the state's resources for this type change. Every toolbar action opens a dialog
 * and gives it state methods to run, so this component changes no data itself.
 */
using System.Collections.Generic;
using Norvilio.Identity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor;
using Norvilio.Components.Dialogs;
using SourceGeneration.ChangeTracking;
using static Norvilio.ObjectStorage.Components.Resources.ResourceSelectDialog;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;
using RuntimeHelpers = Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers;

namespace Norvilio.ObjectStorage.Components.Resources
{
    public partial class ResourceView : StateComponentBase
    {
        [InjectAttribute] IDialogService DialogService { get; set; }

        [InjectAttribute] AuthState Auth { get; set; }

        [InjectAttribute] ObjectStorageState State { get; set; }

        [InjectAttribute] IStringLocalizer Localizer { get; set; }

        [Parameter] public OssResourceStorageType StorageType { get; set; }

        /// <summary>
        /// The filtered resources the grid renders, one card each. It is empty until
        /// ReloadResources runs, either from the watch or from a category change.
        /// </summary>
        IReadOnlyList<OssResource> Items = [];

        /// <summary>
        /// The current category and filter choice. A fresh filter has no CategoryId, so the
        /// category-specific buttons stay hidden until the category list reports a selection.
        /// </summary>
        ResourceFilter _filter = new();

        /// <summary>
        /// Set once in OnInitializedAsync and not recomputed later. When true it disables every
        /// toolbar button and every resource card.
        /// </summary>
        bool ReadOnly;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Any load state other than Loaded, including one left by a failed load, keeps the
            // spinner and label on screen in place of the page.
            if (State.GetLoadState(StorageType) != LoadState.Loaded)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "flex flex-col justify-center items-center w-full h-full pb-20 px-6");
                builder.OpenComponent<FluentSpinner>(2);
                builder.CloseComponent();
                builder.AddMarkupContent(3, "\r\n        ");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "mt-6 text-base text-muted");
                builder.AddContent(6, Localizer["label.loading"]);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "flex flex-col gap-4 w-full h-full");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "flex flex-row items-center justify-between gap-3 h-9 min-h-9 px-6");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "flex flex-row items-center");
                // Only Personal gets the personal heading. Every other storage type falls through
                // to the public heading.
                if (StorageType == OssResourceStorageType.Personal)
                {
                    builder.OpenElement(13, "h2");
                    builder.AddAttribute(14, "class", "text-xl font-bold tracking-tight text-text");
                    builder.AddContent(15, Localizer["oss:label.resources"]);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(16, "h2");
                    builder.AddAttribute(17, "class", "text-xl font-bold tracking-tight text-text");
                    builder.AddContent(18, Localizer["oss:label.resources.public"]);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(19, "\r\n\r\n            ");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "flex flex-row items-center");
                // The check needs CategoryId to have a value and be greater than 0. A null id
                // gives GetValueOrDefault() = 0, so it fails; an id of 0 also fails; an id of 5
                // passes. With the single '&', both sides are evaluated, but the result is the
                // same as with '&&'.
                long? num = _filter.CategoryId;
                long num2 = 0L;
                if ((num.GetValueOrDefault() > num2) & num.HasValue)
                {
                    builder.OpenComponent<FluentButton>(22);
                    builder.AddComponentParameter(23, "Disabled", RuntimeHelpers.TypeCheck(ReadOnly));
                    builder.AddComponentParameter(24, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Transparent));
                    builder.AddComponentParameter(25, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new Icons.Regular.Size20.Rename()));
                    // Rename and delete are only rendered when a category is selected, which is
                    // what RenameCategory and DeleteCategory depend on when they read
                    // SelectedCategory.
                    builder.AddComponentParameter(26, "OnClick", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, RenameCategory)));
                    builder.AddAttribute(27, "ChildContent", new RenderFragment(delegate (RenderTreeBuilder __builder2)
                    {
                        __builder2.AddContent(28, Localizer["oss:action.category.rename"]);
                    }));
                    builder.CloseComponent();
                    builder.AddMarkupContent(29, "\r\n                    ");
                    builder.OpenComponent<FluentButton>(30);
                    builder.AddComponentParameter(31, "Disabled", RuntimeHelpers.TypeCheck(ReadOnly));
                    builder.AddComponentParameter(32, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Transparent));
                    builder.AddComponentParameter(33, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new Icons.Regular.Size20.Delete()));
                    builder.AddComponentParameter(34, "OnClick", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, DeleteCategory)));
                    builder.AddAttribute(35, "ChildContent", new RenderFragment(delegate (RenderTreeBuilder __builder2)
                    {
                        __builder2.AddContent(36, Localizer["oss:action.category.delete"]);
                    }));
                    builder.CloseComponent();
                }
                // Move, batch delete, create category and upload are always rendered once loaded.
                // Only ReadOnly can disable them.
                builder.OpenComponent<FluentButton>(37);
                builder.AddComponentParameter(38, "Disabled", RuntimeHelpers.TypeCheck(ReadOnly));
                builder.AddComponentParameter(39, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Transparent));
                builder.AddComponentParameter(40, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new Icons.Regular.Size20.ArrowStepOver()));
                builder.AddComponentParameter(41, "OnClick", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, Move)));
                builder.AddAttribute(42, "ChildContent", new RenderFragment(delegate (RenderTreeBuilder __builder2)
                {
                    __builder2.AddContent(43, Localizer["action.move"]);
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(44, "\r\n                ");
                builder.OpenComponent<FluentButton>(45);
                builder.AddComponentParameter(46, "Disabled", RuntimeHelpers.TypeCheck(ReadOnly));
                builder.AddComponentParameter(47, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Transparent));
                builder.AddComponentParameter(48, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new Icons.Regular.Size20.Delete()));
                builder.AddComponentParameter(49, "OnClick", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, BatchDelete)));
                builder.AddAttribute(50, "ChildContent", new RenderFragment(delegate (RenderTreeBuilder __builder2)
                {
                    __builder2.AddContent(51, Localizer["action.delete.batch"]);
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(52, "\r\n                ");
                builder.OpenComponent<FluentButton>(53);
                builder.AddComponentParameter(54, "Disabled", RuntimeHelpers.TypeCheck(ReadOnly));
                builder.AddComponentParameter(55, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Transparent));
                builder.AddComponentParameter(56, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new Icons.Regular.Size20.Add()));
                builder.AddComponentParameter(57, "OnClick", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, CreateCategory)));
                builder.AddAttribute(58, "ChildContent", new RenderFragment(delegate (RenderTreeBuilder __builder2)
                {
                    __builder2.AddContent(59, Localizer["oss:action.category.create"]);
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(60, "\r\n                ");
                builder.OpenComponent<FluentButton>(61);
                builder.AddComponentParameter(62, "Disabled", RuntimeHelpers.TypeCheck(ReadOnly));
                builder.AddComponentParameter(63, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Transparent));
                builder.AddComponentParameter(64, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new Icons.Regular.Size20.ArrowUpload()));
                builder.AddComponentParameter(65, "OnClick", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, Create)));
                builder.AddAttribute(66, "ChildContent", new RenderFragment(delegate (RenderTreeBuilder __builder2)
                {
                    __builder2.AddContent(67, Localizer["action.upload"]);
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(68, "\r\n\r\n        ");
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "flex flex-row gap-3 h-full min-h-0 pl-6");
                // The category list owns the category and media-type selection. Each change
                // arrives in SelectedCategoryChanged as a complete filter.
                builder.OpenComponent<ResourceCategoryList>(71);
                builder.AddComponentParameter(72, "Class", "scroll-container w-50 shrink-0");
                builder.AddComponentParameter(73, "StorageType", RuntimeHelpers.TypeCheck(StorageType));
                builder.AddComponentParameter(74, "ShowMediaTypeFilter", true);
                builder.AddComponentParameter(75, "SelectedItemChanged", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<ResourceFilter>(this, SelectedCategoryChanged)));
                builder.CloseComponent();
                builder.AddMarkupContent(76, "\r\n            ");
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "scroll-container pr-6 grid gap-5 pb-6 grid-cols-1 md:grid-cols-2 lg:grid-cols-3 2xl:grid-cols-4 3xl:grid-cols-5 4xl:grid-cols-6 w-full min-w-0");
                // Items already holds the filter's result, so the grid does no filtering of its
                // own.
                foreach (OssResource resource in Items)
                {
                    builder.OpenComponent<ResourceCard>(79);
                    builder.AddComponentParameter(80, "Resource", RuntimeHelpers.TypeCheck(resource));
                    builder.AddComponentParameter(81, "Disabled", RuntimeHelpers.TypeCheck(ReadOnly));
                    // Keying each card by resource id keeps a card's component instance tied to
                    // its resource when the list is reordered or filtered. Blazor rejects
                    // duplicate sibling keys, so ids must be unique within Items.
                    builder.SetKey(resource.Id);
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Public resources can be changed only by users who manage the templates.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // For a Public type with no signed-in user, Auth.User?. yields null, and null != true
            // is true, so the view is read-only. A Personal type is never read-only.
            ReadOnly = StorageType == OssResourceStorageType.Public && Auth.User?.HasOneSiteTemplateManagedPermission != true;
            // The selector reads only this StorageType's resources, so changes to other storage
            // types do not trigger ReloadResources. The watch is registered before the load is
            // awaited.
            Watch(State, x => x.GetResources(StorageType), _ => ReloadResources(), ChangeTrackingScope.Always);
            try
            {
                // A failed load is not rethrown. Its message is shown as an error notification
                // under the resources label, and initialization ends normally.
                await State.LoadAsync();
            }
            catch (Exception ex)
            {
                Dispatcher.NotifyError(Localizer["oss:label.resources"], ex.Message);
            }
        }

        /// <summary>
        /// Searches this storage type's categories for the first one whose Id equals the filter's
        /// CategoryId. It gives null when no category matches, including when CategoryId is null.
        /// </summary>
        OssResourceCategory? SelectedCategory => State.GetResourceCategories(StorageType).FirstOrDefault(x => x.Id == _filter.CategoryId);

        Task RenameCategory()
        {
            // The category is captured when the dialog opens, so the rename callback still targets
            // it even if the filter changes while the dialog is open.
            var category = SelectedCategory!;
            // The category's current name is passed as the dialog's starting value. Each name the
            // dialog hands to the callback is sent to State.RenameCategoryAsync together with the
            // captured category.
            return DialogService.RenameAsync(Localizer["oss:action.category.rename"], category.Name, 20, name => State.RenameCategoryAsync(category, name));
        }

        Task DeleteCategory()
        {
            var category = SelectedCategory!;
            // The help text is formatted with the category's name. Deletion is left to the
            // callback, which calls State.DeleteCategoryAsync on the captured category.
            return DialogService.ConfirmDeleteAsync(Localizer["oss:action.category.delete"],
                Localizer["oss:action.category.delete.help--name", category.Name], Localizer["action.delete"],
                () => State.DeleteCategoryAsync(category));
        }

        Task Move()
        {
            // The dialog receives the storage type, the current CategoryId to preselect (null when
            // none is selected) and State.MoveAsync as the delegate that carries out the move. The
            // width is fixed at 900px and the dialog is modal.
            return DialogService.ShowDialogAsync<ResourceMoveDialog>(dialog =>
            {
                dialog.Header.Title = Localizer["action.move"];
                dialog.Header.CloseAction.Visible = true;
                dialog.Modal = true;
                dialog.Width = "900px";
                dialog.Parameters.Add(nameof(ResourceMoveDialog.Content), new ResourceMoveDialog.MoveParameters
                {
                    ResourceType = StorageType,
                    SelectedCategoryId = _filter.CategoryId,
                    Action = State.MoveAsync
                });
            });
        }

        /// <summary>
        /// Picks the resources to delete in the select dialog.
        /// </summary>
        Task BatchDelete()
        {
            // Multiple is true, so several resources can be picked in one pass. The confirm button
            // is labelled as a delete, and the selection is handed to State.DeleteResourcesAsync.
            return DialogService.SelectMediaAsync(Localizer["action.delete.batch"], new SelectParameters
            {
                ResourceType = StorageType,
                Multiple = true,
                ConfirmButtonText = Localizer["action.delete"],
                Action = State.DeleteResourcesAsync
            });
        }

        Task CreateCategory()
        {
            // Unlike the move and upload dialogs, this dialog's Content parameter is just the
            // storage type, not an options object.
            return DialogService.ShowDialogAsync<ResourceCategoryCreateDialog>(dialog =>
            {
                dialog.Header.Title = Localizer["oss:action.category.create"];
                dialog.Header.CloseAction.Visible = true;
                dialog.Modal = true;
                dialog.Width = "480px";
                dialog.Parameters.Add(nameof(ResourceCategoryCreateDialog.Content), StorageType);
            });
        }

        /// <summary>
        /// Uploads into the category shown (全部: 未分类).
        /// </summary>
        Task Create()
        {
            // The upload options carry the filter's CategoryId as it stands when the dialog opens,
            // which may be null.
            return DialogService.ShowDialogAsync<ResourceUploadDialog>(dialog =>
            {
                dialog.Header.Title = Localizer["action.upload"];
                dialog.Header.CloseAction.Visible = true;
                dialog.Modal = true;
                dialog.Width = "880px";
                dialog.Parameters.Add(nameof(ResourceUploadDialog.Content), new ResourceUploadDialog.ResourceUploadOptions
                {
                    ResourceType = StorageType,
                    CategoryId = _filter.CategoryId
                });
            });
        }

        void ReloadResources()
        {
            // This method only reassigns Items and does not request a render itself. The full list
            // for this storage type is passed through the current filter.
            Items = _filter.Apply(State.GetResources(StorageType));
        }

        void SelectedCategoryChanged(ResourceFilter filter)
        {
            // The filter must be replaced before reloading, because ReloadResources reads _filter.
            // Reversing these two steps would apply the previous filter.
            _filter = filter;
            ReloadResources();
        }
    }
}
