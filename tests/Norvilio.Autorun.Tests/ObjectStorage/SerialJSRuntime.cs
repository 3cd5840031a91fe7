using Microsoft.JSInterop;

namespace Norvilio.Autorun.Tests.ObjectStorage;

/// <summary>
/// bUnit's JS interop records its calls in collections that are not thread-safe, while the upload
/// service calls the module from the thread pool too (as the app's WebView runtime allows); the upload
/// tests go through this runtime, which makes each call, and each read of the calls, one at a time.
/// </summary>
sealed class SerialJSRuntime : IJSRuntime, IJSObjectReference
{
    public static readonly Lock Gate = new();

    readonly IJSRuntime? _runtime;
    readonly IJSObjectReference? _module;

    public SerialJSRuntime(IJSRuntime runtime) => _runtime = runtime;

    SerialJSRuntime(IJSObjectReference module) => _module = module;

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

    public async ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
    {
        ValueTask<TValue> call;
        lock (Gate)
            call = _module != null ? _module.InvokeAsync<TValue>(identifier, cancellationToken, args) : _runtime!.InvokeAsync<TValue>(identifier, cancellationToken, args);
        var result = await call;
        return result is IJSObjectReference module ? (TValue)(object)new SerialJSRuntime(module) : result;
    }

    public ValueTask DisposeAsync() => _module?.DisposeAsync() ?? default;
}
