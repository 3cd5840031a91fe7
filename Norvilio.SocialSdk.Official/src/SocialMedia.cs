/*
 * Describes an image or a video attachment. MediaType and Size must be set, while Url and FileName
 * may stay null.
 */
namespace Norvilio.SocialSdk.Official;

public enum SocialMediaType : byte
{
    Image = 0,
    Video
}

public class SocialMedia
{
    public string? Url { get; set; }

    public string? FileName { get; set; }

    public required SocialMediaType MediaType { get; set; }

    public required long Size { get; set; }
}
