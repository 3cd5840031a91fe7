using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

namespace Norvilio.MatrixFramework.Browser;

/// <summary>
/// The proxy core (xray, at MatrixOptions.XrayExecutionPath). A browser cannot hand credentials to
/// a proxy on its own, so each proxy with a username gets a local socks port that the core
/// forwards to it; the core's config is written to MatrixOptions.XrayConfigurePath.
/// </summary>
public class MatrixProxyCore(MatrixOptions options)
{
    private Process? _process;

    private bool IsAvailable => File.Exists(options.XrayExecutionPath);

    /// <summary>What the browser is given for the proxy (scheme://host:port).</summary>
    public string GetProxyServer(MatrixProxy proxy)
        => string.IsNullOrEmpty(proxy.Username) || proxy.LocalPort == 0 || !IsAvailable
            ? proxy.ToAddressString()
            : $"socks5://127.0.0.1:{proxy.LocalPort}";

    public static int GetFreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>
    /// Writes the core's config for the proxies with a username and (re)starts the core when it is there.
    /// </summary>
    public void Apply(IEnumerable<MatrixProxy> proxies)
    {
        if (options.XrayConfigurePath is null)
            return;

        var routed = proxies.Where(x => !string.IsNullOrEmpty(x.Username) && x.LocalPort > 0).ToList();
        var config = new
        {
            inbounds = routed.Select(x => new { tag = $"p-{x.Id:N}", listen = "127.0.0.1", port = x.LocalPort, protocol = "socks", settings = new { udp = true } }),
            outbounds = routed.Select(x => new
            {
                tag = $"p-{x.Id:N}",
                protocol = x.Protocol == "socks5" ? "socks" : "http",
                settings = new { servers = new[] { new { address = x.Host, port = x.Port, users = new[] { new { user = x.Username, pass = x.Password ?? string.Empty } } } } },
            }),
            routing = new { rules = routed.Select(x => new { type = "field", inboundTag = new[] { $"p-{x.Id:N}" }, outboundTag = $"p-{x.Id:N}" }) },
        };
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(options.XrayConfigurePath))!);
        File.WriteAllText(options.XrayConfigurePath, JsonSerializer.Serialize(config));

        if (_process is { HasExited: false })
            _process.Kill();
        _process = IsAvailable && routed.Count > 0
            ? Process.Start(new ProcessStartInfo(options.XrayExecutionPath!, ["run", "-c", options.XrayConfigurePath]) { UseShellExecute = false, CreateNoWindow = true })
            : null;
    }
}
