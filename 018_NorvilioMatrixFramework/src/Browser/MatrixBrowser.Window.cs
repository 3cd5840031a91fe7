namespace Norvilio.MatrixFramework.Browser;

public partial class MatrixBrowser
{
    public Task OpenWindowAsync(MatrixAccount? account = null) => Task.CompletedTask;
    public Task SetCookiesAsync(List<MatrixCookie> cookies) => Task.CompletedTask;
    public Task CloseWindowAsync() => Task.CompletedTask;
    public Task<List<MatrixCookie>?> GetCookiesAsync(CancellationToken cancellationToken = default) => Task.FromResult<List<MatrixCookie>?>(null);
}
