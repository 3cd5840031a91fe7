using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Components.Dialogs;

/// <summary>
/// What a confirm dialog shows and runs: the description, the confirm button (red when
/// <see cref="Danger"/>) and the action that button starts.
/// </summary>
public class ConfirmDialogOptions
{
    public Func<Task>? Action { get; set; }
    public string? ConfirmLabel { get; set; }
    public Icon? ConfirmIcon { get; set; }
    public string? Description { get; set; }
    public bool Danger { get; set; }
}
