/*
 * Lets the user fill one media value either from a resource library or with an external link, and
 * reports each change through ValueChanged for two-way binding. OnParametersSet rebuilds the shown
 * state (Media or Link) from Value whenever parameters arrive, finding a library item by its
 * content hash. Import, AddLink and Remove set the local state and Value, then invoke the
 * callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;

using Norvilio.Identity;
using Norvilio.Identity.Client;
using Norvilio.ObjectStorage;
using Norvilio.ObjectStorage.Components;
using Norvilio.ObjectStorage.Components.Resources;
using Norvilio.OneSite;

namespace Norvilio.OneSite.Components.Designer.Shared
{
    public partial class MediaSelect : ComponentBase
    {
        [Inject]
        private AuthState Auth { get; set; }
        [Inject]
        private ObjectStorageState State { get; set; }
        [Inject]
        private IStringLocalizer Localizer { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }
        [CascadingParameter]
        public RenderState RenderState { get; set; }

        [Parameter]
        public string Label { get; set; }
        [Parameter]
        public OneSiteMediaLink Value { get; set; }
        [Parameter]
        public EventCallback<OneSiteMediaLink> ValueChanged { get; set; }

        [Parameter]
        public OssMediaType? MediaType { get; set; }
        [Parameter]
        public string Class { get; set; }

        /// <summary>
        /// The library resource whose content hash matches Value.Key; null when Value is a link,
        /// empty, or its hash is not found.
        /// </summary>
        private OssResource Media;
        private string Link;

        /// <summary>The library is read once: the chosen resource's picture and the import dialog come from it.</summary>
        protected override Task OnInitializedAsync()
            => State.GetLoadState(OssResourceStorageType.Personal) == LoadState.Initial ? State.LoadAsync() : Task.CompletedTask;

        protected override void OnParametersSet()
        {
            // Both are reset first, so a Value that switched from library item to link, or to
            // null, leaves nothing stale on screen.
            Media = null;
            Link = null;

            if (Value?.Key != null)
            {
                // Only resources already loaded are searched, so Media stays null until the
                // library has loaded or if the hash is absent.
                Media = State.GetResources(Value.StorageType).FirstOrDefault(x => x.Content.Hash == Value.Key);
            }
            else if (Value?.ExternalUrl != null)
            {
                Link = Value.ExternalUrl;
            }
        }

        /// <summary>A resource of the library: the public one for a template, else the user's own.</summary>
        private async Task Import()
        {
            // A null RenderState or a null IsTemplate counts as not a template and uses personal
            // storage.
            var storageType = RenderState?.IsTemplate == true ? OssResourceStorageType.Public : OssResourceStorageType.Personal;
            // Without a Label, a fixed default title is used.
            var resources = await DialogService.SelectMediaAsync(Label ?? "媒体库导入", new ResourceSelectDialog.SelectParameters
            {
                ResourceType = storageType,
                MediaType = MediaType,
            });
            // An empty selection, such as a cancelled dialog, leaves Value unchanged.
            if (resources.FirstOrDefault() is not { } resource)
                return;
            Media = resource;
            // StorageType is kept so that OnParametersSet later searches the same library.
            Value = new OneSiteMediaLink { Key = resource.Content.Hash, StorageType = storageType, MediaType = resource.Content.MediaType };
            await ValueChanged.InvokeAsync(Value);
        }

        private async Task AddLink()
        {
            var result = await DialogService.ShowDialogAsync<LinkDialog>(options =>
            {
                options.Header.Title = "外部链接";
                options.Width = "480px";
            });
            // A cancelled dialog and a null result both leave Value unchanged.
            if (result.Cancelled || result.GetValue<string>() is not { } link)
                return;
            Link = link;
            // With no MediaType filter, a link is recorded as an image.
            Value = new OneSiteMediaLink { ExternalUrl = link, MediaType = MediaType ?? OssMediaType.Image };
            await ValueChanged.InvokeAsync(Value);
        }

        private Task Remove()
        {
            Media = null;
            Value = null;

            // The parent receives null, which clears its bound value.
            return ValueChanged.InvokeAsync(Value);
        }
    }
}
