using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Norvilio.MatrixFramework.Stores;

/// <summary>
/// Stores times as unix milliseconds, so SQLite can compare and sort them.
/// </summary>
internal sealed class UnixTimeMillisecondsConverter() : ValueConverter<DateTimeOffset, long>(
    x => x.ToUnixTimeMilliseconds(),
    x => DateTimeOffset.FromUnixTimeMilliseconds(x).ToLocalTime());
