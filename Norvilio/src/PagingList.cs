/*
 * JSON page of items with an optional total count and more-pages flag.
 */
using System.Text.Json.Serialization;

namespace Norvilio;

public class PagingList<TItem>
{
    [JsonPropertyName("items")] public required List<TItem> Items { get; set; }

    /// <summary>
    /// Zero totals and a false hasMore are left out of the output, so readers must treat absence as
    /// the default.
    /// </summary>
    [JsonPropertyName("total")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int TotalCount { get; set; }

    [JsonPropertyName("hasMore")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool HasMore { get; set; }
}
