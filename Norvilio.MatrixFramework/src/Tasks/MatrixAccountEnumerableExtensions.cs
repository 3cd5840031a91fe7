namespace Norvilio.MatrixFramework.Tasks;

public static class MatrixAccountEnumerableExtensions
{
    /// <summary>
    /// The accounts in random order, taking turns by platform (a, b, a, b, ...), so a batch does
    /// not hit one platform with many accounts in a row.
    /// </summary>
    public static IEnumerable<MatrixAccount> PlatformInterleavedShuffle(this IEnumerable<MatrixAccount> accounts)
    {
        var platforms = accounts.GroupBy(x => x.Platform.Id)
            .Select(x => new Queue<MatrixAccount>(x.OrderBy(_ => Random.Shared.Next())))
            .OrderBy(_ => Random.Shared.Next())
            .ToList();
        while (platforms.Count > 0)
        {
            foreach (var platform in platforms)
            {
                yield return platform.Dequeue();
            }

            platforms.RemoveAll(x => x.Count == 0);
        }
    }
}
