using System.Text.Json.Serialization;

namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// When a scheduled task runs. Times are local; MaxOccurrences 0 means no limit.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(DailyTrigger), "daily")]
[JsonDerivedType(typeof(WeeklyTrigger), "weekly")]
[JsonDerivedType(typeof(MonthlyTrigger), "monthly")]
[JsonDerivedType(typeof(IntervalTrigger), "interval")]
public abstract class ScheduleTrigger
{
    public DateTimeOffset StartAt { get; set; }

    public DateTimeOffset? EndAt { get; set; }

    public int MaxOccurrences { get; set; }

    /// <summary>
    /// The first run after <paramref name="after"/>, or null when there is none before EndAt.
    /// </summary>
    public DateTimeOffset? GetNextOccurrence(DateTimeOffset after)
    {
        var next = GetNext(after < StartAt ? StartAt.AddTicks(-1) : after);
        return next == null || next > EndAt ? null : next;
    }

    protected abstract DateTimeOffset? GetNext(DateTimeOffset after);

    public abstract string ToDisplayText();
}

/// <summary>
/// Runs at the given times of the days its rule picks.
/// </summary>
public abstract class CalendarTrigger : ScheduleTrigger
{
    public List<TimeOnly> Times { get; set; } = [];

    protected abstract bool IsMatch(DateOnly date);

    protected override DateTimeOffset? GetNext(DateTimeOffset after)
    {
        var times = Times.Order().ToList();
        var date = DateOnly.FromDateTime(after.LocalDateTime);
        // Every rule matches again within 62 days, or (daily) within its interval.
        for (var i = 0; i < 400 && times.Count > 0; i++, date = date.AddDays(1))
        {
            if (!IsMatch(date))
            {
                continue;
            }

            foreach (var time in times)
            {
                var at = new DateTimeOffset(date.ToDateTime(time, DateTimeKind.Local));
                if (at > after)
                {
                    return at;
                }
            }
        }

        return null;
    }

    protected string TimesText => string.Join("、", Times.Order().Select(x => x.ToString("HH:mm")));
}

public class DailyTrigger : CalendarTrigger
{
    public int IntervalDays { get; set; } = 1;

    protected override bool IsMatch(DateOnly date)
        => (date.DayNumber - DateOnly.FromDateTime(StartAt.LocalDateTime).DayNumber) % Math.Max(IntervalDays, 1) == 0;

    public override string ToDisplayText()
        => (IntervalDays > 1 ? $"每 {IntervalDays} 天 " : "每天 ") + TimesText;
}

public class WeeklyTrigger : CalendarTrigger
{
    public HashSet<DayOfWeek> Days { get; set; } = [];

    protected override bool IsMatch(DateOnly date) => Days.Contains(date.DayOfWeek);

    public override string ToDisplayText()
        => $"每周 {string.Join("、", Days.Order(DayOfWeekComparer.Instance).Select(x => x.ToDisplayText()))} {TimesText}";
}

public class MonthlyTrigger : CalendarTrigger
{
    public HashSet<int> Days { get; set; } = [];

    public bool LastDayOfMonth { get; set; }

    protected override bool IsMatch(DateOnly date)
        => Days.Contains(date.Day) || (LastDayOfMonth && date.Day == DateTime.DaysInMonth(date.Year, date.Month));

    public override string ToDisplayText()
    {
        var days = Days.Order().Select(x => $"{x}日").ToList();
        if (LastDayOfMonth)
        {
            days.Add("最后一天");
        }

        return $"每月 {string.Join("、", days)} {TimesText}";
    }
}

public class IntervalTrigger : ScheduleTrigger
{
    public TimeSpan Interval { get; set; }

    protected override DateTimeOffset? GetNext(DateTimeOffset after)
    {
        if (Interval <= TimeSpan.Zero)
        {
            return null;
        }

        var passed = after - StartAt;
        return passed < TimeSpan.Zero ? StartAt : StartAt + Interval * (Math.Floor(passed / Interval) + 1);
    }

    public override string ToDisplayText() => $"每隔 {Interval.TotalMinutes:0} 分钟";
}

/// <summary>
/// Orders days Monday first, as the week is shown.
/// </summary>
public sealed class DayOfWeekComparer : IComparer<DayOfWeek>
{
    public static readonly DayOfWeekComparer Instance = new();

    public int Compare(DayOfWeek x, DayOfWeek y) => ((int)x + 6) % 7 - ((int)y + 6) % 7;
}
