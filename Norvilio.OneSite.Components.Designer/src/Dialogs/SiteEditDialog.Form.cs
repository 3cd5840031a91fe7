/*
 * Edits an existing site in a dialog. OnInitialized copies the passed-in aggregate into local form
 * fields, and Create sends them back through UpdateAsync, then closes the dialog or keeps the
 * exception message in Error. CustomDomain picks which fields are sent: either Path, or Domain
 * with the certificate fields; the other side goes as null.
 */
using Norvilio.Components;
using Norvilio.OneSite;
using Norvilio.OneSite.Services;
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
        // Content must be supplied by the caller, or this line throws.
        Name = Content!.Name!;
        Description = Content!.Description;
        Path = Content!.Path;
        Domain = Content!.Domain;
        CertName = Content.CertName;
        CertPass = Content.CertPass;
        // Custom-domain mode is set only when there is no path and a domain exists; for example,
        // Path null and Domain "x" gives true.
        CustomDomain = Content.Path is null && Content.Domain is not null;
    }


    private async Task Create()
    {
        IsProcessing = true;
        Error = null;
        try
        {
            // Certificate bytes are read from the uploaded file only in custom-domain mode with a
            // file chosen.
            await Content!.UpdateAsync(new OneSiteApiUpdateRequest
            {
                Name = Name!.Trim(),
                Description = Description,
                Path = CustomDomain ? null : Path,
                Domain = CustomDomain ? Domain : null,
                CertName = CustomDomain ? CertName : null,
                CertPass = CustomDomain ? CertPass : null,
                Cert = CustomDomain && CertFile is not null ? await System.IO.File.ReadAllBytesAsync(CertFile.FullName) : null,
            });
            // This is reached only if UpdateAsync did not throw, so a failed update leaves the
            // dialog open.
            await DialogInstance!.CloseAsync();
        }
        catch (Exception ex)
        {
            Error = ex.Message;
        }
        finally
        {
            // This runs after success and after failure.
            IsProcessing = false;
        }
    }

    private void OnFileUploaded(Microsoft.FluentUI.AspNetCore.Components.FluentInputFileEventArgs e)
    {
        // Only the file reference is kept here; Create reads its bytes later.
        CertFile = e.LocalFile;
        CertName = e.Name;
    }
}
