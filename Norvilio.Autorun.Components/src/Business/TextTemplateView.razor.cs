/*
 * Code-behind for a view that manages the text templates of one business scope and template type.
 * Import, create and detail actions each open a dialog through the injected dialog service and
 * pass a configure callback. Both delete actions first ask for confirmation, and the deletion runs
 * only inside the callback given to that prompt. The parent must supply Business and TemplateType
 * before any action runs.
 */
using Norvilio.Components;
using Norvilio.Components.Dialogs;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Business;

public partial class TextTemplateView : StateComponentBase
{
    [Parameter]
    public BusinessScope Business { get; set; } = null!;

    [Parameter]
    public TextTemplateType TemplateType { get; set; }
    [Inject]
    IDialogService DialogService { get; set; } = null!;

    [Inject]
    MatrixState State { get; set; } = null!;

    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    Task Import() => DialogService.ShowDialogAsync<TextTemplateImportDialog>(ConfigureImportDialog);

    Task AddTextTemplate() => DialogService.ShowDialogAsync<TextTemplateCreateDialog>(ConfigureAddDialog);

    /// <summary>
    /// The lambda captures the clicked template, so the detail dialog's configuration receives it
    /// together with the options.
    /// </summary>
    Task ShowTextTemplateDetail(TextTemplate template)
        => DialogService.ShowDialogAsync<TextTemplateDetailDialog>(options => ConfigureDetailDialog(options, template));

    async Task ClearTemplate()
    {
        // Passes this view's TemplateType, so the clear call is scoped by the type the parent
        // supplied.
        await DialogService.ConfirmDeleteAsync("删除全部文本模板", $"确定要删除所有文本模板吗？", Localizer["action.delete"], async () =>
        {
            await Business.ClearTextTemplateAsync(TemplateType);
        });
    }

    async Task DeleteTextTemplate(TextTemplate template)
    { 
        // Deletes through the template object itself rather than through Business. The
        // confirmation message interpolates the template's Name.
        await DialogService.ConfirmDeleteAsync("删除文本模板", $"确定要删除文本模板 {template.Name} 吗？", Localizer["action.delete"], async () =>
        {
            await template.DeleteAsync();
        });
    }
}
