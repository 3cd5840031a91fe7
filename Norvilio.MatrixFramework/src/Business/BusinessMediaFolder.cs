namespace Norvilio.MatrixFramework.Business;

/// <summary>
/// A local folder bound to a business; its media are read when they are used. Only the folder's
/// first level counts: .jpg/.jpeg/.png/.webp images of 10 KB to 50 MB and .mp4 videos up to 500 MB.
/// </summary>
public class BusinessMediaFolder
{
    private static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".webp"];

    public long Id { get; set; }

    public string Path { get; set; } = string.Empty;

    public List<string> GetImages() => GetFiles(ImageExtensions, 10 * 1024, 50 * 1024 * 1024);

    public List<string> GetVideos() => GetFiles([".mp4"], 0, 500 * 1024 * 1024);

    public MediaCount Scan() => new() { ImageCount = GetImages().Count, VideoCount = GetVideos().Count };

    private List<string> GetFiles(string[] extensions, long minSize, long maxSize)
    {
        if (!Directory.Exists(Path))
            return [];

        return new DirectoryInfo(Path).EnumerateFiles()
            .Where(x => extensions.Contains(x.Extension, StringComparer.OrdinalIgnoreCase) && x.Length >= minSize && x.Length <= maxSize)
            .Select(x => x.FullName)
            .ToList();
    }
}

public struct MediaCount
{
    public int ImageCount { get; set; }

    public int VideoCount { get; set; }
}
