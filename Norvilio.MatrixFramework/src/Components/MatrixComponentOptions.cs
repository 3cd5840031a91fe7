namespace Norvilio.MatrixFramework.Components;

public class MatrixComponentOptions
{
    /// <summary>Whether the risk limits may be set per weight level.</summary>
    public bool AllowWeightLevel { get; set; }
}
