/*
 * Shows an upload dialog whose FileUploader stores files under the public or personal resource
 * storage type. It registers each file with ObjectStorageState as a resource in the caller's
 * category as soon as that file's upload finishes. The uploader's file list is kept in Medias
 * through two-way binding.
 */
using Norvilio.ObjectStorage.Components.Uploader;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.ObjectStorage.Components.Resources;

public class ResourceUploadDialog : ComponentBase
{
    [Parameter]
    public ResourceUploadOptions Content { get; set; } = default!;

    [Inject]
    private ObjectStorageState State { get; set; } = default!;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = default!;

    private List<OssMediaFile> Medias = new();

    /// <summary>
    /// Invoked once per uploaded file, so each file becomes its own CreateResourceAsync call with a
    /// single-element list. CategoryId is passed through even when it is null.
    /// </summary>
    private async Task OnUploaded(OssMediaFile file)
    {
        await State.CreateResourceAsync(Content.ResourceType, Content.CategoryId, [file]);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(body =>
        {
            body.OpenComponent<FileUploader>(2);
            body.AddComponentParameter(3, "ContainerClass", "max-h-100");
            // Import and removal are turned off, and at most 20 files are accepted.
            body.AddComponentParameter(4, "DisableImport", true);
            // Public maps to PublicResource; every other resource type maps to PersonalResource.
            body.AddComponentParameter(5, "StorageType",
                Content.ResourceType == OssResourceStorageType.Public ? ObjectStorageType.PublicResource : ObjectStorageType.PersonalResource);
            body.AddComponentParameter(6, "MaxCount", 20);
            body.AddComponentParameter(7, "FileUploaded", EventCallback.Factory.Create<OssMediaFile>(this, OnUploaded));
            body.AddComponentParameter(8, "DisableRemove", true);
            body.AddComponentParameter(9, "Files", Medias);
            body.AddComponentParameter(10, "FilesChanged",
                EventCallback.Factory.Create<List<OssMediaFile>>(this, value => Medias = value));
            body.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Set by the opener: ResourceType selects the storage type, and CategoryId is the category
    /// that new resources are created in.
    /// </summary>
    public class ResourceUploadOptions
    {
        public OssResourceStorageType ResourceType { get; set; }
        public long? CategoryId { get; set; }
    }
}
