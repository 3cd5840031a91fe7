using Norvilio.Components;
using Norvilio.OneSite;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Designer.Dialogs;

public partial class SiteEditDialog
{
    [CascadingParameter] public Microsoft.FluentUI.AspNetCore.Components.IDialogInstance? DialogInstance { get; set; }

    [Inject] private OneSiteState State { get; set; } = default!;

    [Inject] private IStringLocalizer Localizer { get; set; } = default!;

    private bool IsProcessing;

    private string? Error;

    [Parameter] public OneSiteAggregate? Content { get; set; }

    string? Path;

    string? Name;

    string? Description;

    bool CustomDomain;

    string? Domain;

    string? CertPass;

    System.IO.FileInfo? CertFile;

    string? CertName;

    protected override void OnInitialized()
    {
        Name = Content!.Name!;
        Description = Content!.Description;
        Path = Content!.Path;
        Domain = Content!.Domain;
        CertName = Content.CertName;
        CertPass = Content.CertPass;
        CustomDomain = Content.Path is null && Content.Domain is not null;
    }


    private void OnFileUploaded(Microsoft.FluentUI.AspNetCore.Components.FluentInputFileEventArgs e)
    {
        CertFile = e.LocalFile;
        CertName = e.Name;
    }
}
