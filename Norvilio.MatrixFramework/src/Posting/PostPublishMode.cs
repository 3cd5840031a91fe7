namespace Norvilio.MatrixFramework.Posting;

/// <summary>
/// What a platform's accounts post. The screens call "don't post" both None and Default, and the
/// publish dialog's random-video default is the video mode of its menus.
/// </summary>
public enum PostPublishMode
{
    None = 0,
    Default = None,
    TextOnly = 1,
    ImageOnly = 2,
    VideoOnly = 3,
    RandomLocalVideo = VideoOnly,
    TextAndImagesMultipleAccounts = 4,
    /// <summary>An image or a video, whichever the folders have.</summary>
    RandomLocalMedia = 5,
}

public static class PostPublishModeExtensions
{
    public static string ToDisplayText(this PostPublishMode mode) => mode switch
    {
        PostPublishMode.None => "不发布",
        PostPublishMode.TextOnly => "仅文本",
        PostPublishMode.ImageOnly => "图片",
        PostPublishMode.VideoOnly => "视频",
        PostPublishMode.TextAndImagesMultipleAccounts => "多播图片",
        PostPublishMode.RandomLocalMedia => "随机素材",
        _ => mode.ToString(),
    };
}
