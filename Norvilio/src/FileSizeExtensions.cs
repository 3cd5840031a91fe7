/*
 * Formats a byte count as a short size string in 1024-based units.
 */
namespace Norvilio;

public static class FileSizeExtensions
{
    private const long K1 = 1024L;

    private const long M1 = 1024L * 1024L;

    private const long G1 = 1024L * 1024L * 1024L;

    public static string ToDisplayFileSize(this long size)
    {
        // Anything below 1024, zero and negatives included, shows "1 KB"; KB and MB truncate, so
        // 1536 gives "1 KB", while GB keeps one decimal.
        return size switch
        {
            < K1 => "1 KB",
            < M1 => $"{size / K1} KB",
            < G1 => $"{size / M1} MB",
            _ => $"{(double)size / G1:F1} GB",
        };
    }
}
