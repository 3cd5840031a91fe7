using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// How a filter condition applies: not at all, to the values known (an unknown value passes), or
/// strictly (an unknown value fails). Where the files use several names for one mode, the first is
/// the canonical name and the others point at it.
/// </summary>
public enum FilterMode
{
    None,
    Filter,
    Normal = Filter,
    Include = Filter,
    Strict,
}

/// <summary>
/// A yes/no property a contact must have (Value true) or must not have (Value false).
/// </summary>
public readonly record struct BooleanCondition(FilterMode Mode, bool Value);

public readonly record struct GenderCondition(FilterMode Mode, Gender Value);

/// <summary>
/// A number that must lie in the range (a null Max has no upper bound).
/// </summary>
public readonly record struct RangeCondition(FilterMode Mode, IntegerRange Value);

/// <summary>
/// A number that must not exceed Value, e.g. days since the last activity.
/// </summary>
public readonly record struct MaxValueCondition(FilterMode Mode, int Value);
