/*
 * Renders a category picker, and optionally a media type picker, for the resources of one storage
 * type held in ObjectStorageState, with each option showing how many resources fall under it.
 * Watches on the state's category and resource collections call Reload. Reload filters the
 * resources by the MediaType and Accept parameters, rebuilds both option lists with their counts,
 * and carries the current selections over by key. The listboxes drawn in BuildRenderTree write
 * back through SelectedCategoryChanged and SelectedMediaTypeChanged. Both of these report the
 * combined category and media type choice through SelectedItemChanged as one ResourceFilter.
 */
using Norvilio.ObjectStorage.Resources.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ChangeTracking;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Norvilio.ObjectStorage.Components.Resources;
public class ResourceCategoryList : StateComponentBase
{
    [Parameter]
    public string? Class { get; set; }
    [Parameter]
    public string? Style { get; set; }
    [Parameter]
    public string? ContainerClass { get; set; }
    [Parameter]
    public OssResourceStorageType StorageType { get; set; }
    /// <summary>
    /// 媒体类型
    /// </summary>
    [Parameter]
    public OssMediaType? MediaType { get; set; }
    /// <summary>
    /// Comma-separated extensions are compared with Path.GetExtension, which keeps the leading dot,
    /// so each entry needs its dot: ".png, .JPG" keeps a.jpg, but "jpg" would not match it.
    /// </summary>
    [Parameter]
    public string? Accept { get; set; }
    /// <summary>
    /// When true, the all entry is left out, so the list starts with the uncategorized entry and
    /// that entry becomes the default selection.
    /// </summary>
    [Parameter]
    public bool HiddenAllItem { get; set; }
    /// <summary>
    /// Switches BuildRenderTree to the two-list layout and makes Reload fill MediaTypes; without it
    /// SelectedMediaType stays null and every reported filter carries no media type.
    /// </summary>
    [Parameter]
    public bool ShowMediaTypeFilter { get; set; }
    /// <summary>
    /// Raised when the user picks an option and when the selected category disappears; it always
    /// carries both the category and the media type selection.
    /// </summary>
    [Parameter]
    public EventCallback<ResourceFilter> SelectedItemChanged { get; set; }

    protected override void OnInitialized()
    {
        // Categories supply the entries and resources supply the counts, so a change to either
        // collection rebuilds the lists.
        Watch(State, x => x.GetResourceCategories(StorageType), x =>
        {
            Reload();
        }, ChangeTrackingScope.Always);
        Watch(State, x => x.GetResources(StorageType), x =>
        {
            Reload();
        }, ChangeTrackingScope.Always);
    }
    private void Reload()
    {
        var categories = State.GetResourceCategories(StorageType);
        IList<OssResource> items = State.GetResources(StorageType);
        // Both filters narrow items before any counting, so every count below, the all entries
        // included, covers only matching resources.
        if (MediaType is not null)
        {
            items = [.. items.Where(x => x.Content.MediaType == MediaType.Value)];
        }
        if (Accept is not null)
        {
            // Entries are trimmed and blanks dropped, so " .png, ,.jpg" becomes [".png", ".jpg"].
            var extensions = Accept.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            items = [.. items.Where(x =>
            {
                var ext = Path.GetExtension(x.Content.FileName);
                return extensions.Contains(ext, StringComparer.OrdinalIgnoreCase);
            })];
        }
        if (ShowMediaTypeFilter)
        {
            // The list is refilled in the fixed order all, video, image; its counts use the
            // already filtered items, so with MediaType set to Image the video count is 0.
            MediaTypes.Clear();
            MediaTypes.Add(new CategoryMediaType()
            {
                Type = null,
                Name = Localizer["label.all"],
                Count = items.Count
            });
            MediaTypes.Add(new CategoryMediaType()
            {
                Type = OssMediaType.Video,
                Name = Localizer["label.video"],
                Count = items.Count(x => x.Content.MediaType == OssMediaType.Video)
            });
            MediaTypes.Add(new CategoryMediaType()
            {
                Type = OssMediaType.Image,
                Name = Localizer["label.image"],
                Count = items.Count(x => x.Content.MediaType == OssMediaType.Image)
            });
            // Keeps the chosen media type by its Type across reloads; on the first run
            // SelectedMediaType is null, so the lookup uses a null Type and matches the all entry.
            // Unlike categories, no change is reported here.
            SelectedMediaType = MediaTypes.FirstOrDefault(x => x.Type == SelectedMediaType?.Type) ?? MediaTypes[0];
        }
        Categories.Clear();
        if (!HiddenAllItem)
        {
            Categories.Add(new Category()
            {
                Id = null,
                Name = Localizer["label.all"],
                Count = items.Count
            });
        }
        // Uncategorized uses Id 0 as its key while counting resources whose CategoryId is null;
        // picking it reports CategoryId 0 in the filter.
        Categories.Add(new Category()
        {
            Id = 0,
            Name = Localizer["oss:label.uncategorized"],
            Count = items.Count(x => x.CategoryId is null)
        });
        // Stored categories follow in creation order; a resource whose CategoryId matches no
        // listed category is counted only under all.
        foreach (var category in categories.OrderBy(x => x.CreatedAt))
        {
            var count = items.Count(x => x.CategoryId == category.Id);
            Categories.Add(new Category()
            {
                Id = category.Id,
                Name = category.Name,
                Count = count
            });
        }
        // The selection stays on its category across changes; when that category is gone, the
        // first item is selected and reported.
        var selected = Categories.FirstOrDefault(x => x.Id == SelectedCategory?.Id);
        // On the first Reload SelectedCategory is null, so nothing is reported: with the all entry
        // present its null Id matches, and with HiddenAllItem set no entry matches and
        // Categories[0], uncategorized, is taken silently. Categories[0] always exists because
        // uncategorized is always added.
        if (selected is null && SelectedCategory is not null)
            _ = SelectedCategoryChanged(Categories[0]);
        SelectedCategory = selected ?? Categories[0];
    }

    [Inject]
    ObjectStorageState State { get; set; } = null!;
    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;
    /// <summary>
    /// Rebuilt in place by Reload and passed to the listboxes as Items; entries are new objects on
    /// each reload, which is why selections are matched by key, not by reference.
    /// </summary>
    List<Category> Categories = [];
    List<CategoryMediaType> MediaTypes = [];
    /// <summary>
    /// Set by Reload; SelectedMediaType stays null unless ShowMediaTypeFilter is on, which the ?.
    /// in the filter builders allows for.
    /// </summary>
    Category SelectedCategory = null!;
    CategoryMediaType SelectedMediaType = null!;

    /// <summary>
    /// Id is null for the all entry, 0 for uncategorized, and otherwise the stored category's Id.
    /// </summary>
    class Category
    {
        public long? Id;
        public required string Name;
        public int Count;
    }
    /// <summary>
    /// A null Type stands for all media types.
    /// </summary>
    class CategoryMediaType
    {
        public OssMediaType? Type;
        public required string Name;
        public int Count;
    }
    /// <summary>
    /// Stores the pick first so the reported filter and the next render both use it;
    /// SelectedMediaTypeChanged does the same for the other list.
    /// </summary>
    Task SelectedCategoryChanged(Category category)
    {
        SelectedCategory = category;
        return SelectedItemChanged.InvokeAsync(new ResourceFilter()
        {
            CategoryId = SelectedCategory.Id,
            MediaType = SelectedMediaType?.Type,
        });
    }
    Task SelectedMediaTypeChanged(CategoryMediaType type)
    {
        SelectedMediaType = type;
        return SelectedItemChanged.InvokeAsync(new ResourceFilter()
        {
            CategoryId = SelectedCategory.Id,
            MediaType = SelectedMediaType?.Type,
        });
    }

    /// <summary>
    /// Draws either a media type list above the category list, or the category list alone.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowMediaTypeFilter)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex flex-col h-full min-h-0 gap-4 " + Class);
            builder.AddAttribute(2, "style", Style);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "flex flex-col");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "text-base font-semibold");
            builder.AddContent(7, Localizer["label.type"].Value);
            builder.CloseElement();
            builder.OpenComponent<FluentListbox<CategoryMediaType, CategoryMediaType>>(8);
            builder.AddComponentParameter(9, "Appearance", (ListAppearance?)default(ListAppearance));
            builder.AddComponentParameter(10, "Items", (IEnumerable<CategoryMediaType>)MediaTypes);
            builder.AddComponentParameter(11, "Padding", "0");
            builder.AddComponentParameter(12, "Class", "-ml-3");
            builder.AddComponentParameter(13, "Value", SelectedMediaType);
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<CategoryMediaType>(this, SelectedMediaTypeChanged));
            // Options are keyed by "all" for the null Type and by the enum name otherwise.
            builder.AddComponentParameter(14, "OptionValueToString", (Func<CategoryMediaType, string>)(x => x.Type?.ToString() ?? "all"));
            builder.AddAttribute(15, "OptionTemplate", (RenderFragment<CategoryMediaType>)(context =>
                RenderOption(context.Name, context.Count, SelectedMediaType == context)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "flex flex-col min-h-0");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "text-base font-semibold");
            builder.AddContent(20, Localizer["label.category"].Value);
            builder.CloseElement();
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", ContainerClass);
            builder.OpenComponent<FluentListbox<Category, Category>>(23);
            builder.AddComponentParameter(24, "Appearance", (ListAppearance?)default(ListAppearance));
            builder.AddComponentParameter(25, "Class", "-ml-3 w-full");
            builder.AddComponentParameter(26, "Items", (IEnumerable<Category>)Categories);
            builder.AddComponentParameter(27, "Value", SelectedCategory);
            builder.AddComponentParameter(28, "Padding", "0");
            builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<Category>(this, SelectedCategoryChanged));
            builder.AddComponentParameter(29, "OptionValueToString", (Func<Category, string>)CategoryValue);
            builder.AddAttribute(30, "OptionTemplate", (RenderFragment<Category>)(context =>
                RenderOption(context.Name, context.Count, SelectedCategory == context)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            return;
        }

        // Category-only layout, used when ShowMediaTypeFilter is off.
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "flex flex-col h-full min-h-0 " + Class);
        builder.AddAttribute(33, "style", Style);
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "mb-2 text-base font-semibold");
        builder.AddContent(36, Localizer["label.category"].Value);
        builder.CloseElement();
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", ContainerClass);
        builder.OpenComponent<FluentListbox<Category, Category>>(39);
        builder.AddComponentParameter(40, "Appearance", (ListAppearance?)default(ListAppearance));
        builder.AddComponentParameter(41, "Style", "margin-left:-12px");
        builder.AddComponentParameter(42, "Width", "100%");
        builder.AddComponentParameter(43, "Items", (IEnumerable<Category>)Categories);
        builder.AddComponentParameter(44, "Value", SelectedCategory);
        builder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<Category>(this, SelectedCategoryChanged));
        builder.AddComponentParameter(45, "OptionValueToString", (Func<Category, string>)CategoryValue);
        builder.AddAttribute(46, "OptionTemplate", (RenderFragment<Category>)(context =>
            RenderOption(context.Name, context.Count, SelectedCategory == context)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Gives "all" for the all entry, "0" for uncategorized and the Id digits for stored
    /// categories.
    /// </summary>
    static string CategoryValue(Category category) => category.Id?.ToString() ?? "all";

    static RenderFragment RenderOption(string name, int count, bool selected) => builder =>
    {
        builder.OpenElement(0, "div");
        // v5's listbox selects an option only when the click lands on the option itself.
        builder.AddAttribute(1, "class", "flex items-center justify-between w-full pointer-events-none");
        string? cssClass = selected ? "text-accent font-semibold" : null;
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", cssClass);
        builder.AddContent(4, name);
        builder.CloseElement();
        // The count badge is left out for empty entries, so those show only their name.
        if (count > 0)
        {
            builder.OpenElement(5, "span");
            // When the option is not selected cssClass is null, and the concatenation yields just
            // the badge classes with a leading space.
            builder.AddAttribute(6, "class", cssClass + " text-xs border-slate-200 bg-slate-100 rounded-full px-3 py-[2px]");
            builder.AddContent(7, count);
            builder.CloseElement();
        }
        builder.CloseElement();
    };
}
