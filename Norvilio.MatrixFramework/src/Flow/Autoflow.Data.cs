using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Flow.Stores;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// Dispatched when a run records a lockout of the flow; the risk tab reloads.
/// </summary>
public record AutoflowRiskTriggerEvent(Autoflow Flow);

// The data views' actions: node log and group exports, unlocking risk records.
public partial class Autoflow
{
    /// <summary>
    /// Writes a node's events (of a status, operation and run when given) to a CSV file; returns
    /// the error, or null when the file was written.
    /// </summary>
    public Task<string?> ExportEventsAsync(string path, AutoflowNodeKind node, FilterStatus status = FilterStatus.All,
        MatrixOperationType operation = MatrixOperationType.None, long? taskId = null)
        => ExportAsync(path, "Id,Username,Name,Operation,Keyword,FilterStatus,FilterScore,TouchStatus,CreatedAt,ProfileUrl", db =>
        {
            var logs = db.EventLogs.AsNoTracking().Where(x => x.NodeKind == node);
            if (status != FilterStatus.All)
                logs = logs.Where(x => x.FilterStatus == status);
            if (operation != MatrixOperationType.None)
                logs = logs.Where(x => x.OperationType == operation);
            if (taskId != null)
                logs = logs.Where(x => x.TaskId == taskId);
            return logs.OrderByDescending(x => x.Id);
        }, x => [x.TargetId, x.Username, x.Name, x.OperationType, x.Keyword, x.FilterStatus, x.FilterScore, x.TouchStatus,
            DateTimeOffset.FromUnixTimeMilliseconds(x.CreatedAt).ToString("u"), x.GetProfileUrl(PlatformId)]);

    /// <summary>Writes the groups of the status to a CSV file; returns the error, or null when the file was written.</summary>
    public Task<string?> ExportGroupsAsync(string path, FilterStatus status)
        => ExportAsync(path, "Id,Username,Name,FilterStatus,FilterScore,Members,Bio,ProfileUrl",
            db => db.GroupFilterStates.AsNoTracking().Where(x => status == FilterStatus.All || x.FilterStatus == status).Select(SocialGroup.SelectExpression),
            x => [x.Id, x.Username, x.Name, x.FilterStatus, x.FilterScore, x.MemberCount, x.Bio, x.GetProfileUrl(PlatformId)]);

    /// <summary>
    /// Writes the rows of the query to a CSV file, telling the screens when it starts and ends;
    /// returns the error, or null when the file was written.
    /// </summary>
    private async Task<string?> ExportAsync<T>(string path, string header, Func<AutoflowEventDbContext, IQueryable<T>> query, Func<T, object?[]> row)
    {
        Exporting = true;
        ExportStarting?.Invoke();
        string? error = null;
        try
        {
            await using var db = CreateEventDbContext();
            await using var writer = new StreamWriter(path, false, new System.Text.UTF8Encoding(true));
            await writer.WriteLineAsync(header);
            await foreach (var x in query(db).AsAsyncEnumerable())
                await writer.WriteLineAsync(string.Join(",", row(x).Select(v => $"\"{v?.ToString()?.Replace("\"", "\"\"")}\"")));
        }
        catch (Exception ex)
        {
            error = ex.Message;
        }
        Exporting = false;
        ExportCompleted?.Invoke(error);
        return error;
    }

    /// <summary>
    /// Marks the risk records unlocked (all the flow's active ones when no ids are given) and
    /// drops them from <see cref="RiskRecords"/>; returns the records unlocked.
    /// </summary>
    public async Task<List<RiskRecord>> UnlockRiskRecordsAsync(IReadOnlyCollection<int>? ids = null)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        await using var db = await Manager.DbFactory.CreateDbContextAsync();
        var query = db.RiskRecords.Where(x => x.FlowId == Id && !x.IsUnlocked && x.LockoutEndAt > now);
        if (ids != null)
            query = query.Where(x => ids.Contains(x.Id));
        var records = await query.ToListAsync();
        foreach (var record in records)
            record.IsUnlocked = true;
        await db.SaveChangesAsync();
        foreach (var record in RiskRecords.Where(x => records.Any(r => r.Id == x.Id)).ToList())
            RiskRecords.Remove(record);
        Manager.AcceptChanges();
        return records;
    }
}
