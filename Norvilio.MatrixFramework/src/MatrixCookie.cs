namespace Norvilio.MatrixFramework;

/// <summary>
/// A cookie of an environment, as cached for its accounts and as imported or exported.
/// </summary>
public class MatrixCookie
{
    public string Name { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;

    public string Domain { get; set; } = string.Empty;

    public string Path { get; set; } = "/";

    /// <summary>Unix seconds; null for a session cookie.</summary>
    public double? Expires { get; set; }

    public bool HttpOnly { get; set; }

    public bool Secure { get; set; }
}
