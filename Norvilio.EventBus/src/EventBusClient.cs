/*
 * Keeps a SignalR hub connection to the event bus open while the user is signed in, and passes
 * every event the server sends as "Received" to the action dispatcher and then to the Received
 * event. The constructor builds the hub, maps its lifecycle events onto Status, Exception and
 * OnConnected, and ties StartAsync and StopAsync to sign-in and sign-out. Two retry paths share
 * the configured seconds: StartAsync retries the first connection every RetryDelaySeconds, while
 * DefaultetryPolicy paces the hub's automatic reconnects after an established connection drops.
 * _starting links StartAsync and StopAsync, so a stop can cancel a start that is still retrying.
 */
using System.Collections.Immutable;
using System.Net.Http;
using System.Net.WebSockets;
using Norvilio.Identity;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using SourceGeneration.ActionDispatcher;
using SourceGeneration.ChangeTracking;

namespace Norvilio.EventBus;

[ChangeTracking]
public sealed partial class EventBusClient : IAsyncDisposable
{
    /// <summary>
    /// Reconnect schedule that waits one second more after each failed attempt, capped at the
    /// configured seconds. It never returns null, so automatic reconnect never gives up: with 5 it
    /// waits 1, 2, 3, 4, 5, 5…; with 3 it waits 1, 2, 3, 3…; with 10 it waits 1, 2, 3, 4, 5 and
    /// then 10 from then on.
    /// </summary>
    public class DefaultetryPolicy : IRetryPolicy
    {
        int _seconds;
        readonly TimeSpan _delay;

        public DefaultetryPolicy(int seconds)
        {
            _seconds = seconds;
            _delay = TimeSpan.FromSeconds(_seconds);
        }
        
        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            if (retryContext.PreviousRetryCount < 5)
            {
                // Once the growing delay reaches the configured value, the configured value is
                // used instead.
                if (_seconds <= retryContext.PreviousRetryCount + 1)
                {
                    return _delay;
                }

                return TimeSpan.FromSeconds(retryContext.PreviousRetryCount + 1);
            }

            // After five attempts the configured delay applies, however large it is.
            return _delay;
        }
    }

    readonly HubConnection _hub;
    readonly IActionDispatcher _dispatcher;

    public EventBusClient(
        EventBusClientOptions options,
        AuthState state,
        IActionDispatcher dispatcher,
        IEnumerable<EventBusMessageType> types)
    {
        _dispatcher = dispatcher;
        _hub = new HubConnectionBuilder()
            .WithUrl(
                options.BaseAddress.TrimEnd('/') + "/api/v1/connect",
                transports: HttpTransportType.WebSockets | HttpTransportType.ServerSentEvents | HttpTransportType.LongPolling,
                ac =>
                {
                    // The token is read from state on each call, so a token replaced after sign-in
                    // is picked up without rebuilding the hub.
                    ac.AccessTokenProvider = () => Task.FromResult(state.AccessToken);
                    // Proxies are turned off only outside the browser, for both the WebSocket
                    // transport and the HTTP handlers.
                    if (OperatingSystem.IsBrowser() == false)
                    {
                        ac.WebSocketConfiguration = websocketOptions =>
                        {
                            websocketOptions.Proxy = null;
                        };
                        // Only HttpClientHandler and SocketsHttpHandler are changed; any other
                        // handler is returned as it is.
                        ac.HttpMessageHandlerFactory = handler =>
                        {
                            if (handler is HttpClientHandler httpClientHandler)
                            {
                                httpClientHandler.UseProxy = false;
                                httpClientHandler.Proxy = null;
                            }
                            else if (handler is SocketsHttpHandler httpSocketsHandler)
                            {
                                httpSocketsHandler.UseProxy = false;
                                httpSocketsHandler.Proxy = null;
                            }

                            return handler;
                        };
                    }
                }).WithAutomaticReconnect(new DefaultetryPolicy(options.RetryDelaySeconds))
            .AddJsonProtocol(json =>
            {
                // The message types are copied into a list once, when the hub is built.
                json.PayloadSerializerOptions = EventBusJsonSerializerOptionsBuilder.Create(types.ToList());
            }).Build();

        // While the hub reconnects on its own, the client reports Connecting and tells listeners
        // that it is offline.
        _hub.Reconnecting += ex =>
        {
            Status = EventBusConnectionStatus.Connecting;
            OnConnected?.Invoke(false);
            AcceptChanges();
            return Task.CompletedTask;
        };

        _hub.Reconnected += connectionId =>
        {
            Exception = null;
            Status = EventBusConnectionStatus.Connected;
            OnConnected?.Invoke(true);
            AcceptChanges();
            return Task.CompletedTask;
        };

        // A null exception means the connection was closed on request (Unconnected); otherwise the
        // error is kept and the status becomes ConnectionFailed.
        _hub.Closed += ex =>
        {
            Exception = ex;
            Status = ex is null ? EventBusConnectionStatus.Unconnected : EventBusConnectionStatus.ConnectionFailed;
            OnConnected?.Invoke(false);
            AcceptChanges();
            return Task.CompletedTask;
        };

        // Each incoming event goes to the dispatcher first, then to Received subscribers.
        _hub.On<IEvent>("Received", action =>
        {
            _dispatcher.Notify(action);
            Received?.Invoke(action);
            return Task.CompletedTask;
        });

        // This must be set before the StartAsync calls below, because their retry loop waits this
        // long between attempts.
        _retryDelay = TimeSpan.FromSeconds(options.RetryDelaySeconds);
        // Connected while signed in.
        state.OnSignedIn += () => _ = StartAsync();
        state.OnSignedOut += () => _ = StopAsync();
        // If the user is already signed in, no OnSignedIn will come for this session, so the
        // connection starts now.
        if (state.IsAuthenticated)
        {
            _ = StartAsync();
        }
    }

    readonly TimeSpan _retryDelay;
    CancellationTokenSource? _starting;

    /// <summary>
    /// Connects, trying again every RetryDelaySeconds until it succeeds or <see cref="StopAsync"/> is called.
    /// </summary>
    public async Task StartAsync()
    {
        // This returns at once if a start loop is already running or the hub is connected,
        // connecting or reconnecting, so repeated sign-in events do not start twice.
        if (_starting is not null || _hub.State != HubConnectionState.Disconnected)
            return;
        // _starting exposes the token source to StopAsync, and the using disposes it when the
        // method ends.
        using var starting = _starting = new CancellationTokenSource();
        try
        {
            while (true)
            {
                Status = EventBusConnectionStatus.Connecting;
                AcceptChanges();
                try
                {
                    await _hub.StartAsync(starting.Token).ConfigureAwait(false);
                    Exception = null;
                    Status = EventBusConnectionStatus.Connected;
                    OnConnected?.Invoke(true);
                    AcceptChanges();
                    return;
                }
                catch (Exception ex) when (!starting.IsCancellationRequested)
                {
                    // Only failures with no stop pending are recorded; a cancelled start goes to
                    // the outer catch instead.
                    Exception = ex;
                    Status = EventBusConnectionStatus.ConnectionFailed;
                    AcceptChanges();
                }
                // A stop during this wait throws OperationCanceledException, which ends the loop
                // quietly.
                await Task.Delay(_retryDelay, starting.Token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException) when (starting.IsCancellationRequested)
        {
        }
        finally
        {
            // Clearing the field lets a later StartAsync pass the guard again.
            _starting = null;
        }
    }

    public async Task StopAsync()
    {
        // This cancels a start loop that is still retrying, so it cannot reconnect after the stop.
        _starting?.Cancel();
        await _hub.StopAsync().ConfigureAwait(false);
        Status = EventBusConnectionStatus.Unconnected;
        AcceptChanges();
    }

    public event Action<IEvent>? Received;

    public event Action<bool>? OnConnected;

    [NotChanged]
    public Exception? Exception { get; private set; }

    public partial EventBusConnectionStatus Status { get; private set; }

    ValueTask IAsyncDisposable.DisposeAsync()
    {
        return _hub.DisposeAsync();
    }

    /// <summary>
    /// Returns true for an HttpRequestException reporting a proxy tunnel or secure connection
    /// error, searching every exception inside an AggregateException and the InnerException chain
    /// of any other exception.
    /// </summary>
    internal static bool IsProxyTunnelCaused(Exception ex)
    {
        if (ex is HttpRequestException hre)
        {
            // HTTP/1.1 CONNECT failed 响应通常会被上层归类为隧道/代理错误。
            if (hre.HttpRequestError == HttpRequestError.ProxyTunnelError)
            {
                return true;
            }

            // 如果连接发生在 CONNECT 隧道建立前（如主机名解析失败、目标地址被拦截、
            // TLS 握手问题等），错误同样会立即浮现，但此时可能并未真正使用代理。
            if (hre.HttpRequestError == HttpRequestError.SecureConnectionError)
            {
                return true;
            }
        }
        else if (ex is AggregateException ae && ae.InnerExceptions != null)
        {
            foreach (var inner in ae.InnerExceptions)
            {
                if (IsProxyTunnelCaused(inner))
                {
                    return true;
                }
            }
        }
        else if (ex.InnerException != null && IsProxyTunnelCaused(ex.InnerException))
        {
            return true;
        }

        return false;
    }
}
