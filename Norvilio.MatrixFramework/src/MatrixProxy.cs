namespace Norvilio.MatrixFramework;

/// <summary>
/// A proxy an environment goes out through. One with credentials goes through the proxy core
/// (MatrixProxyCore), which listens for it on <see cref="LocalPort"/>.
/// </summary>
public class MatrixProxy
{
    public Guid Id { get; set; }

    public string? Name { get; set; }

    /// <summary>http, https or socks5.</summary>
    public string Protocol { get; set; } = "http";

    public string Host { get; set; } = string.Empty;

    public int Port { get; set; }

    public string? Username { get; set; }

    public string? Password { get; set; }

    /// <summary>Local socks port of the proxy core for this proxy; 0 when it has no credentials.</summary>
    public int LocalPort { get; set; }

    public long CreatedAt { get; set; }

    public string ToAddressString() => $"{Protocol}://{Host}:{Port}";

    public string ToDisplayString() => string.IsNullOrWhiteSpace(Name) ? $"{Host}:{Port}" : Name;
}
