/*
 * Empty value type for a result value when nothing meaningful exists.
 */
namespace Welrevel.Results;

public readonly struct Unit
{
    public static readonly Unit Value = new();
}
