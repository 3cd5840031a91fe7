using Norvilio.MatrixFramework.Business;
using Norvilio.SocialSdk.Automation;

namespace Norvilio.MatrixFramework.Posting;

/// <summary>
/// What one account posts: picked at random from the business when the post is made.
/// </summary>
public class PostPublishContent
{
    public string Text { get; init; } = string.Empty;

    public List<string> Files { get; init; } = [];

    /// <summary>
    /// The text is a random Post template's default text, or (useFileNameForText) the name of the
    /// picked file; the mode decides the media: none, one image, one video, up to 9 images, or an
    /// image or a video. Fails when the mode's media or any content is missing.
    /// </summary>
    public static PostPublishContent Pick(BusinessScope business, PostPublishMode mode, bool useFileNameForText)
    {
        var images = business.MediaFolders.SelectMany(x => x.GetImages()).ToList();
        var videos = business.MediaFolders.SelectMany(x => x.GetVideos()).ToList();
        List<string> files = mode switch
        {
            PostPublishMode.TextOnly => [],
            PostPublishMode.ImageOnly => Random(images, 1),
            PostPublishMode.VideoOnly => Random(videos, 1),
            PostPublishMode.TextAndImagesMultipleAccounts => Random(images, 9),
            PostPublishMode.RandomLocalMedia => Random([.. images, .. videos], 1),
            _ => throw new SimulateException(SimulateErrorCode.NotSupported, $"不发布：{mode.ToDisplayText()}"),
        };
        if (files.Count == 0 && mode != PostPublishMode.TextOnly && mode != PostPublishMode.RandomLocalMedia)
        {
            throw new SimulateException(SimulateErrorCode.NoContent, $"业务素材目录中没有可发布的{mode.ToDisplayText()}");
        }

        var text = useFileNameForText
            ? (files.Count > 0 ? Path.GetFileNameWithoutExtension(files[0]) : string.Empty)
            : Random(business.TextTemplates.Where(x => x.Type == TextTemplateType.Post).ToList(), 1).FirstOrDefault()?.GetDefaultText() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(text) && files.Count == 0)
        {
            throw new SimulateException(SimulateErrorCode.NoContent, "业务中没有可发布的话术或素材");
        }

        return new PostPublishContent { Text = text, Files = files };
    }

    private static List<T> Random<T>(List<T> items, int count) => items.OrderBy(_ => System.Random.Shared.Next()).Take(count).ToList();
}
