/*
 * Checks a post draft against the posting limits of the account's platform before publishing, and
 * collects localized messages instead of throwing. Validate reads Account.Platform.PostLimit and
 * Content, then applies text, title, link and media rules in a fixed order. Each breach appends a
 * PlatformPostContentValidationFailure. Errors and warnings share one list, but only Error entries
 * make HasError true, so a count overflow alone does not block. Callers set Account and Content,
 * call Validate, then read ValidateMessages and HasError.
 */
namespace Norvilio.Omni;

using Norvilio.ObjectStorage;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Official;
using Microsoft.Extensions.Localization;

/// <summary>
/// Groups the target account, an optional channel and the content of one post. Account and Content
/// must be set at construction, and Validate dereferences both without null checks.
/// </summary>
public class OmniPostPublishOptions
{
    public required OmniAccount Account { get; set; }

    public SocialChannelInfo? Channel { get; set; }

    public required OmniPostPublishContent Content { get; set; }

    /// <summary>
    /// Validate clears this list at the start of each call and then fills it, so only entries
    /// from the latest call count toward HasError.
    /// </summary>
    public List<PlatformPostContentValidationFailure> ValidateMessages { get; } = [];

    /// <summary>
    /// Recomputed from the Error entries at the end of Validate; the private setter keeps callers
    /// from changing it.
    /// </summary>
    public bool HasError { get; private set; }

    /// <summary>
    /// Each rule appends a message rather than returning, so one call can report several problems,
    /// such as an over-long text and an oversized image together. The localizer only formats
    /// message keys with their arguments and does not affect which rules fire.
    /// </summary>
    public void Validate(IStringLocalizer localizer)
    {
        ValidateMessages.Clear();
        var platform = Account.Platform;
        // A platform with no PostLimit has no rules here, so Validate returns right after clearing
        // and leaves ValidateMessages empty.
        var constraint = platform.PostLimit;
        if (constraint is null)
        {
            return;
        }
        // Blank text (null, empty or whitespace) is an Error only when the platform requires text.
        // Title checks are skipped as well, because they sit in the else branch.
        if (string.IsNullOrWhiteSpace(Content.Text))
        {
            if (constraint.RequiredText)
            {
                ValidateMessages.Add(new PlatformPostContentValidationFailure
                {
                    Level = ValidationFailureLevel.Error,
                    Message = localizer.GetString("omni:error.post.text.required")
                });
            }

        }
        else
        {
            // Length counts UTF-16 code units, so with MaxTextLength 100 a text of 101 units adds
            // one Error.
            if (Content.Text.Length > constraint.MaxTextLength)
            {
                ValidateMessages.Add(new PlatformPostContentValidationFailure
                {
                    Level = ValidationFailureLevel.Error,
                    Message = localizer.GetString("omni:error.post.text.maxlength--max", constraint.MaxTextLength)
                });
            }
            // A MaxTitleLength of zero or less turns the title check off, and a blank title is
            // never checked.
            if (!string.IsNullOrWhiteSpace(Content.Title) && constraint.MaxTitleLength > 0)
            {
                if (Content.Title.Length > constraint.MaxTitleLength)
                {
                    ValidateMessages.Add(new PlatformPostContentValidationFailure
                    {
                        Level = ValidationFailureLevel.Error,
                        Message = localizer.GetString("omni:error.post.title.maxlength--max", constraint.MaxTitleLength)
                    });
                }
            }
        }
        // Link format is checked only for these two platform ids, and Validate ignores Link for
        // every other platform. A value without a scheme, such as a bare path, fails the Absolute
        // check.
        if (platform.Id == SocialOfficialApiPlatformId.OfficialWebsite || platform.Id == SocialOfficialApiPlatformId.XiaoHongShu)
        {
            if (!string.IsNullOrWhiteSpace(Content.Link) && !Uri.IsWellFormedUriString(Content.Link, UriKind.Absolute))
            {
                ValidateMessages.Add(new PlatformPostContentValidationFailure
                {
                    Level = ValidationFailureLevel.Error,
                    Message = localizer.GetString("omni:error.post.link.invalid", constraint.MaxTextLength)
                });
            }
        }

        // With no media the post passes only if the Text flag is set in Mode; otherwise an Error
        // asks for media.
        if (Content.Medias is null || Content.Medias.Count == 0)
        {
            if (!constraint.Mode.HasFlag(SocialPostingMode.Text))
            {
                ValidateMessages.Add(new PlatformPostContentValidationFailure
                {
                    Level = ValidationFailureLevel.Error,
                    Message = localizer.GetString("omni:error.post.media.required")
                });
            }
        }
        else
        {
            // The branches below are tried in order, so MediaMix wins whenever its flag is
            // present, whatever other flags are set. If Mode matches none of them, the media are
            // not checked at all.
            if (constraint.Mode.HasFlag(SocialPostingMode.MediaMix))
            {
                // Too many media is a Warning, not an Error: with MaxMediaCount 9 and 10 items,
                // HasError stays false unless a size check fails.
                if (Content.Medias.Count > constraint.MaxMediaCount)
                {
                    ValidateMessages.Add(new PlatformPostContentValidationFailure
                    {
                        Level = ValidationFailureLevel.Warning,
                        Message = localizer.GetString("omni:error.post.media.maxcount--count", constraint.MaxMediaCount)
                    });
                }
                foreach (var item in Content.Medias)
                {
                    // In this branch, any item that is not an image is measured against
                    // MaxVideoSize.
                    if (item.Content.MediaType == OssMediaType.Image)
                    {
                        if (item.Content.Size > constraint.MaxImageSize)
                        {
                            ValidateMessages.Add(new PlatformPostContentValidationFailure
                            {
                                Level = ValidationFailureLevel.Error,
                                Message = localizer.GetString("oss:error.image.limit.size--name--size", item.Content.FileName, constraint.MaxImageSize.ToDisplayFileSize())
                            });
                        }
                    }
                    else
                    {
                        if (item.Content.Size > constraint.MaxVideoSize)
                        {
                            ValidateMessages.Add(new PlatformPostContentValidationFailure
                            {
                                Level = ValidationFailureLevel.Error,
                                Message = localizer.GetString("oss:error.video.limit.size--name--size", item.Content.FileName, constraint.MaxVideoSize.ToDisplayFileSize())
                            });
                        }
                    }
                }
            }
            else if (constraint.Mode.HasFlag(SocialPostingMode.MediaSingle | SocialPostingMode.VideoSingle))
            {
                // Reached only when Mode holds both MediaSingle and VideoSingle, because HasFlag
                // on a combined value needs every bit. If any item is a video, the post is treated
                // as a single-video post.
                if (Content.Medias.Any(x => x.Content.MediaType == OssMediaType.Video))
                {
                    // A video plus any other item adds only a Warning, and no size is checked; one
                    // video and two images, for example, yield one Warning.
                    if (Content.Medias.Count > 1)
                    {
                        ValidateMessages.Add(new PlatformPostContentValidationFailure
                        {
                            Level = ValidationFailureLevel.Warning,
                            Message = localizer.GetString("omni:error.post.video.only_one")
                        });
                    }
                    else
                    {
                        // Count is 1 here, so this video is the only item.
                        var file = Content.Medias.First(x => x.Content.MediaType == OssMediaType.Video);
                        if (file.Content.Size > constraint.MaxVideoSize)
                        {
                            ValidateMessages.Add(new PlatformPostContentValidationFailure
                            {
                                Level = ValidationFailureLevel.Error,
                                Message = localizer.GetString("omni:error.post.video.maxsize--name--size", file.Content.FileName, constraint.MaxVideoSize.ToDisplayFileSize())
                            });
                        }
                    }
                }
                else
                {
                    // With no video present, the count limit only warns, and every item is
                    // measured against MaxImageSize.
                    if (Content.Medias.Count > constraint.MaxMediaCount)
                    {
                        ValidateMessages.Add(new PlatformPostContentValidationFailure
                        {
                            Level = ValidationFailureLevel.Warning,
                            Message = localizer.GetString("omni:error.post.media.maxcount--count", constraint.MaxMediaCount)
                        });
                    }
                    foreach (var item in Content.Medias)
                    {
                        if (item.Content.Size > constraint.MaxImageSize)
                        {
                            ValidateMessages.Add(new PlatformPostContentValidationFailure
                            {
                                Level = ValidationFailureLevel.Error,
                                Message = localizer.GetString("omni:error.post.image.maxsize--name--size", item.Content.FileName, constraint.MaxImageSize.ToDisplayFileSize())
                            });
                        }
                    }
                }
            }
            else if (constraint.Mode == SocialPostingMode.VideoSingle)
            {
                // Reached when Mode is exactly VideoSingle with no other flag. A set that contains
                // no video is an Error.
                if (Content.Medias.All(x => x.Content.MediaType != OssMediaType.Video))
                {
                    ValidateMessages.Add(new PlatformPostContentValidationFailure
                    {
                        Level = ValidationFailureLevel.Error,
                        Message = localizer.GetString("omni:error.post.video.only")
                    });
                }
                else
                {
                    // Extra items only warn, but unlike the combined branch, the first video's
                    // size is still checked below.
                    if (Content.Medias.Count > 1)
                    {
                        ValidateMessages.Add(new PlatformPostContentValidationFailure
                        {
                            Level = ValidationFailureLevel.Warning,
                            Message = localizer.GetString("omni:error.post.video.only_one")
                        });
                    }
                    var file = Content.Medias.First(x => x.Content.MediaType == OssMediaType.Video);
                    if (file.Content.Size > constraint.MaxVideoSize)
                    {
                        ValidateMessages.Add(new PlatformPostContentValidationFailure
                        {
                            Level = ValidationFailureLevel.Error,
                            Message = localizer.GetString("omni:error.post.video.maxsize--name--size", file.Content.FileName, constraint.MaxVideoSize.ToDisplayFileSize())
                        });
                    }
                }
            }
            else if (constraint.Mode == SocialPostingMode.MediaSingle)
            {
                // When Mode is exactly MediaSingle, at least one image is needed or an Error is
                // added.
                if (Content.Medias.All(x => x.Content.MediaType != OssMediaType.Image))
                {
                    ValidateMessages.Add(new PlatformPostContentValidationFailure
                    {
                        Level = ValidationFailureLevel.Error,
                        Message = localizer.GetString("omni:error.post.image.only")
                    });
                }
                else
                {
                    // Non-image items only warn, and the count and size checks below look at
                    // images alone. For example, with MaxMediaCount 4, four images plus one video
                    // give just the non-image Warning.
                    if (Content.Medias.Any(x => x.Content.MediaType != OssMediaType.Image))
                    {
                        ValidateMessages.Add(new PlatformPostContentValidationFailure
                        {
                            Level = ValidationFailureLevel.Warning,
                            Message = localizer.GetString("omni:error.post.image.only_warn")
                        });
                    }
                    if (Content.Medias.Count(x => x.Content.MediaType == OssMediaType.Image) > constraint.MaxMediaCount)
                    {
                        ValidateMessages.Add(new PlatformPostContentValidationFailure
                        {
                            Level = ValidationFailureLevel.Warning,
                            Message = localizer.GetString("omni:error.post.media.maxcount--count", constraint.MaxMediaCount)
                        });
                    }
                    foreach (var item in Content.Medias.Where(x => x.Content.MediaType == OssMediaType.Image))
                    {
                        if (item.Content.Size > constraint.MaxImageSize)
                        {
                            ValidateMessages.Add(new PlatformPostContentValidationFailure
                            {
                                Level = ValidationFailureLevel.Error,
                                Message = localizer.GetString("omni:error.post.image.maxsize--name--size", item.Content.FileName, constraint.MaxImageSize.ToDisplayFileSize())
                            });
                        }
                    }
                }
            }
        }
        // Warnings never set HasError, and one Error entry anywhere sets it.
        HasError = ValidateMessages.Any(x => x.Level == ValidationFailureLevel.Error);
    }
}

/// <summary>
/// One message from Validate. Level decides whether it counts toward HasError (Error) or only
/// informs (Warning), and Message already holds the localized text.
/// </summary>
public class PlatformPostContentValidationFailure
{
    public required ValidationFailureLevel Level { get; set; }
    public required string Message { get; set; }
}
