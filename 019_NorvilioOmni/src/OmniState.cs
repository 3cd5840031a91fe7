namespace Norvilio.Omni;

/// <summary>
/// The user's Omni data, kept beside the matrix (MatrixState.Properties["omni"]).
/// </summary>
public partial class OmniState
{
}
