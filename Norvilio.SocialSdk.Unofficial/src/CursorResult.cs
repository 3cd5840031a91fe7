/*
 * Holds one page of items and whether another page follows.
 */
namespace Norvilio.SocialSdk.Unofficial;

public class CursorResult<T>(System.Collections.Generic.List<T> items, bool hasMore = false)
{
    public System.Collections.Generic.List<T> Items { get; } = items;
    public bool HasMore { get; } = hasMore;
}
