namespace Norvilio.MatrixFramework;

/// <summary>
/// A range of whole numbers, e.g. an interval in seconds. A null Max means no upper bound; the
/// default value is empty (nothing set).
/// </summary>
public readonly record struct IntegerRange(int Min, int? Max)
{
    public bool IsEmpty => Min == 0 && Max == null;

    /// <summary>
    /// A random value from Min to Max, both included; Min when there is no upper bound.
    /// </summary>
    public int Next() => Max is { } max && max > Min ? Random.Shared.Next(Min, max + 1) : Min;
}
