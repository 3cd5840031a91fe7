/*
 * A dialog that collects a custom task type and a list of users, imports them into the autoflow
 * given as Content, and closes with the created task's id as its result. The platform's user
 * identifier type is read twice: at initialization to pick the input placeholder, and on confirm
 * to pick how ImportText is parsed.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flow.CustomTask;

public partial class CustomTaskCreateDialog
{
    [CascadingParameter]
    public required IDialogInstance DialogInstance { get; set; }


    [Parameter]
    public required Autoflow Content { get; set; }


    AutoflowCustomTaskType? Type;
    string ImportText;
    bool Filtered = false;

    string Placeholder = "";

    protected override void OnInitialized()
    {
        UserIdentifierType identifierType = Content.PlatformSupports.GetUserInfoIdentifierType;
        // Any identifier type other than these two falls back to a prompt accepting either form.
        if (identifierType is UserIdentifierType.UniqueUserId)
        {
            this.Placeholder = "输入用户ID，多个用户请使用逗号或换行分隔";
        }
        else if (identifierType is UserIdentifierType.Username)
        {
            this.Placeholder = "输入用户名，多个用户请使用逗号或换行分隔";
        }
        else
        {
            this.Placeholder = "输入用户名 或 ID，多个用户请使用逗号或换行分隔";
        }
    }

    [Inject]
    AutoflowManager State { get; set; } = null!;

    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    [Inject]
    Norvilio.MatrixFramework.Tasks.MatrixTaskScheduler Scheduler { get; set; } = null!;

    bool Running;

    /// <summary>
    /// Reads the targets in the form the platform looks users up by, then runs the import and
    /// closes with the task's id.
    /// </summary>
    async Task Confirm()
    {
        var targets = Content.PlatformSupports.GetUserInfoIdentifierType switch
        {
            UserIdentifierType.UniqueUserId => Norvilio.SocialSdk.Unofficial.UnofficialUserIdentifier.ParseUserIds(ImportText),
            UserIdentifierType.Username => Norvilio.SocialSdk.Unofficial.UnofficialUserIdentifier.ParseUsernames(ImportText),
            _ => Norvilio.SocialSdk.Unofficial.UnofficialUserIdentifier.Parse(ImportText),
        };
        // Set before awaiting so the running state covers the whole import.
        Running = true;
        // Type! assumes a task type was chosen, which Disabled checks.
        var taskId = await Content.ImportCustomTaskAsync(Scheduler, Type!.Value, targets, Filtered);
        await DialogInstance.CloseAsync(taskId);
    }

    /// <summary>
    /// True while the input is empty or whitespace, or no task type is selected.
    /// </summary>
    bool Disabled => string.IsNullOrWhiteSpace(ImportText) || Type == null;
}
