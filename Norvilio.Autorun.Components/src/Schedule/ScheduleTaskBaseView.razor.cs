/*
 * Backs a Blazor schedule editor that loads an existing ScheduleTrigger into editable fields,
 * tracks whether the current settings can form a usable trigger, and builds a new trigger from
 * them. OnInitialized copies the Trigger, MaxDuration and MaxRandomDelay parameters into private
 * state, and the Set handlers change that state from the markup. After each render,
 * OnAfterRenderAsync re-checks IsAvailabled and reports any change through AvailableChanged.
 * GetTrigger is public so a caller can read the result, while max duration and random delay are
 * pushed out through their own Changed callbacks as they change.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Schedule;

public partial class ScheduleTaskBaseView
{
    /// <summary>
    /// Lists the days Monday first, unlike the numeric DayOfWeek order, which starts with Sunday as
    /// 0.
    /// </summary>
    static readonly DayOfWeek[] WeekDaysArray = [DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday];
    ScheduleTriggerType TriggerType = ScheduleTriggerType.Daily;
    HashSet<DayOfWeek> WeekDays = [];
    HashSet<int> MonthDays = [];
    /// <summary>
    /// Holds whole hours only; loaded times keep just their Hour, so 08:30 is read as 8 and later
    /// rebuilt as 08:00.
    /// </summary>
    HashSet<int> Times = [];

    DateTime? StartDate = DateTime.Now;
    DateTime? EndDate;
    /// <summary>
    /// Seconds are dropped so the time picker starts on a whole minute.
    /// </summary>
    DateTime? StartTime = ToMinute(DateTime.Now);
    DateTime? EndTime;
    bool LastMonthDay;
    int MaxOccurrences;
    /// <summary>
    /// Loading casts TotalMinutes to int, which truncates, so an interval of 90.5 minutes becomes
    /// 90.
    /// </summary>
    int IntervalMinutes = 60;
    int IntervalDays = 1;

    bool EnableOccurrence;
    bool EnableRandomDelay;
    int MaxRandomDelayMinutes = 15;

    bool EnableMaxDuration;
    int MaxDurationMinutes = 120;

    [Parameter]
    public ScheduleTrigger? Trigger { get; set; }
    [Parameter]
    public TimeSpan? MaxDuration { get; set; }
    [Parameter]
    public TimeSpan? MaxRandomDelay { get; set; }
    [Parameter]
    public EventCallback<TimeSpan?> MaxDurationChanged { get; set; }
    [Parameter]
    public EventCallback<TimeSpan?> MaxRandomDelayChanged { get; set; }
    [Parameter]
    public EventCallback<bool> AvailableChanged { get; set; }
    [Parameter]
    public bool DisableMaxDuration { get; set; }
    /// <summary>
    /// Last value sent to AvailableChanged, kept so that renders raise the callback only when
    /// availability flips.
    /// </summary>
    bool _available;
    string height = null!;
    protected override void OnInitialized()
    {
        height = DisableMaxDuration ? "height:426px" : "height:465px";
        // With no trigger, the defaults stay (Daily, no hours ticked), so IsAvailabled returns
        // false and the parent starts out told the trigger is unavailable.
        if (Trigger == null)
        {
            _available = IsAvailabled();
            AvailableChanged.InvokeAsync(_available);
            return;
        }
        // Splits the stored instant, converted to local time, into a date part and a
        // minute-precision time part for separate pickers.
        var startLocalTime = Trigger.StartAt.LocalDateTime;
        StartDate = startLocalTime.Date;
        StartTime = ToMinute(startLocalTime);
        if (Trigger.EndAt != null)
        {
            var endLocalTime = Trigger.EndAt.Value.LocalDateTime;
            EndDate = endLocalTime.Date;
            EndTime = ToMinute(endLocalTime);
        }
        MaxOccurrences = Trigger.MaxOccurrences;
        // A stored count of 0 or less means no occurrence limit, so the toggle starts off.
        EnableOccurrence = MaxOccurrences > 0;
        if (Trigger is DailyTrigger dailyTrigger)
        {
            IntervalDays = dailyTrigger.IntervalDays;
            TriggerType = ScheduleTriggerType.Daily;
        }
        else if (Trigger is WeeklyTrigger weeklyTrigger)
        {
            WeekDays = weeklyTrigger.Days;
            TriggerType = ScheduleTriggerType.Weekly;
        }
        else if (Trigger is MonthlyTrigger monthlyTrigger)
        {
            MonthDays = monthlyTrigger.Days;
            LastMonthDay = monthlyTrigger.LastDayOfMonth;
            TriggerType = ScheduleTriggerType.Monthly;
        }
        else if (Trigger is IntervalTrigger intervalTrigger)
        {
            IntervalMinutes = (int)intervalTrigger.Interval.TotalMinutes;
            TriggerType = ScheduleTriggerType.Interval;
        }

        if (MaxDuration != null && MaxDuration.Value > TimeSpan.Zero)
        {
            EnableMaxDuration = true;
            MaxDurationMinutes = (int)MaxDuration.Value.TotalMinutes;
        }
        // The lifted comparison is false when MaxRandomDelay is null, so a null delay leaves the
        // toggle off, as the explicit null check does for MaxDuration.
        if (MaxRandomDelay > TimeSpan.Zero)
        {
            EnableRandomDelay = true;
            MaxRandomDelayMinutes = (int)MaxRandomDelay.Value.TotalMinutes;
        }
        // Hours are read only from calendar-type triggers; an interval trigger leaves Times empty,
        // which IsAvailabled accepts for the Interval type.
        if (Trigger is CalendarTrigger ct)
        {
            foreach (var time in ct.Times)
            {
                Times.Add(time.Hour);
            }
        }
        _available = IsAvailabled();
        AvailableChanged.InvokeAsync(_available);
    }
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Each change of the form renders this view again; the parent is told when it changes
        // whether the trigger is available.
        var available = IsAvailabled();
        // Invoking only on a change keeps a render from raising the callback every time.
        if (available == _available)
        {
            return Task.CompletedTask;
        }
        _available = available;
        return AvailableChanged.InvokeAsync(_available);
    }
    public bool IsAvailabled()
    {
        if (StartDate == null)
        {
            return false;
        }
        // Every calendar type needs at least one hour ticked; Interval needs none.
        if (TriggerType != ScheduleTriggerType.Interval && Times.Count == 0)
        {
            return false;
        }
        // Daily needs nothing beyond an hour; IntervalDays is not checked here.
        if (TriggerType != ScheduleTriggerType.Daily)
        {
            if (TriggerType == ScheduleTriggerType.Weekly)
            {
                if (WeekDays.Count == 0)
                {
                    return false;
                }
            }
            else if (TriggerType == ScheduleTriggerType.Monthly)
            {
                // Monthly passes with no day ticked as long as last-day-of-month is on.
                if (MonthDays.Count == 0 && !LastMonthDay)
                {
                    return false;
                }
            }
            else if (TriggerType == ScheduleTriggerType.Interval)
            {
                if (IntervalMinutes <= 0)
                {
                    return false;
                }
            }
        }

        return true;
    }
    /// <summary>
    /// Returns null only when there is no start date; it does not call IsAvailabled, so empty day
    /// or hour sets still produce a trigger.
    /// </summary>
    public ScheduleTrigger? GetTrigger()
    {
        if (StartDate == null)
        {
            return null;
        }
        var start = DateOnly.FromDateTime(StartDate.Value);
        // A missing time means midnight, so a start date with no time starts at 00:00 local.
        var startTime = StartTime == null ? TimeOnly.MinValue : TimeOnly.FromDateTime(StartTime.Value);
        // Built with Local kind so that assigning it to the DateTimeOffset field takes the local
        // zone's offset.
        var startAt = start.ToDateTime(startTime, DateTimeKind.Local);
        DateTimeOffset? endAt = default;
        if (EndDate != null)
        {
            var end = DateOnly.FromDateTime(EndDate.Value);
            var endTime = EndTime == null ? TimeOnly.MinValue : TimeOnly.FromDateTime(EndTime.Value);
            endAt = end.ToDateTime(endTime, DateTimeKind.Local);
        }
        ScheduleTrigger trigger;
        if (TriggerType == ScheduleTriggerType.Daily)
        {
            trigger = new DailyTrigger
            {
                StartAt = startAt,
                EndAt = endAt,
                Times = Times.Order().Select(x => new TimeOnly(x, 0)).ToList(),
                IntervalDays = IntervalDays,
                MaxOccurrences = EnableOccurrence ? MaxOccurrences : 0
            };
        }
        else if (TriggerType == ScheduleTriggerType.Weekly)
        {
            trigger = new WeeklyTrigger
            {
                StartAt = startAt,
                EndAt = endAt,
                Times = Times.Order().Select(x => new TimeOnly(x, 0)).ToList(),
                Days = WeekDays.Order(DayOfWeekComparer.Instance).ToHashSet(),
                MaxOccurrences = EnableOccurrence ? MaxOccurrences : 0
            };
        }
        else if (TriggerType == ScheduleTriggerType.Monthly)
        {
            trigger = new MonthlyTrigger
            {
                StartAt = startAt,
                EndAt = endAt,
                Times = Times.Order().Select(x => new TimeOnly(x, 0)).ToList(),
                Days = MonthDays.Order().ToHashSet(),
                LastDayOfMonth = LastMonthDay,
                MaxOccurrences = EnableOccurrence ? MaxOccurrences : 0
            };
        }
        else
        {
            // Clears the random-delay toggle in local state only; no MaxRandomDelayChanged call is
            // made here, and Times is not used for an interval trigger.
            EnableRandomDelay = false;
            trigger = new IntervalTrigger
            {
                StartAt = startAt,
                EndAt = endAt,
                Interval = TimeSpan.FromMinutes(IntervalMinutes),
                MaxOccurrences = EnableOccurrence ? MaxOccurrences : 0
            };
        }
        return trigger;
    }
    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;
    /// <summary>
    /// Adding an hour twice or removing one that is not present leaves the set unchanged.
    /// </summary>
    void SetDateTime(int hour, bool check)
    {
        if (check)
        {
            Times.Add(hour);
        }
        else
        {
            Times.Remove(hour);
        }
    }
    void SetWeekDay(DayOfWeek weekday, bool check)
    {
        if (check)
        {
            WeekDays.Add(weekday);
        }
        else
        {
            WeekDays.Remove(weekday);
        }
    }
    void SetMonthDay(int day, bool check)
    {
        if (check)
        {
            MonthDays.Add(day);
        }
        else
        {
            MonthDays.Remove(day);
        }
    }
    void SetMonthLastDay(bool check)
    {
        LastMonthDay = check;
    }
    /// <summary>
    /// Raises the callback only on a real toggle change. Enabling sends the current minutes, and
    /// disabling calls InvokeAsync with no argument, which passes null for TimeSpan?.
    /// </summary>
    Task SetEnableRandomDelay(bool enable)
    {
        if (EnableRandomDelay == enable)
        {
            return Task.CompletedTask;
        }
        EnableRandomDelay = enable;
        if (EnableRandomDelay)
        {
            return MaxRandomDelayChanged.InvokeAsync(TimeSpan.FromMinutes(MaxRandomDelayMinutes));
        }
        else
        {
            return MaxRandomDelayChanged.InvokeAsync();
        }
    }
    /// <summary>
    /// Same pattern as the random-delay toggle, for the max duration value.
    /// </summary>
    Task SetEnableMaxDurationDelay(bool enable)
    {
        if (EnableMaxDuration == enable)
        {
            return Task.CompletedTask;
        }
        EnableMaxDuration = enable;
        if (EnableMaxDuration)
        {
            return MaxDurationChanged.InvokeAsync(TimeSpan.FromMinutes(MaxDurationMinutes));
        }
        else
        {
            return MaxDurationChanged.InvokeAsync();
        }
    }
    void SetEnableOccurrence(bool enable)
    {
        if (EnableOccurrence == enable)
        {
            return;
        }
        EnableOccurrence = enable;
    }
    /// <summary>
    /// Zero minutes is reported as null, just like disabling, although EnableRandomDelay stays
    /// true; for example, 15 to 0 sends null, and 0 to 30 sends 30 minutes.
    /// </summary>
    Task SetMaxDelayMinutes(int minutes)
    {
        if (MaxRandomDelayMinutes == minutes)
        {
            return Task.CompletedTask;
        }
        MaxRandomDelayMinutes = minutes;
        if (MaxRandomDelayMinutes == 0)
        {
            return MaxRandomDelayChanged.InvokeAsync();
        }
        else
        {
            return MaxRandomDelayChanged.InvokeAsync(TimeSpan.FromMinutes(MaxRandomDelayMinutes));
        }
    }
    /// <summary>
    /// Mirrors SetMaxDelayMinutes, so a duration of 0 is sent as null.
    /// </summary>
    Task SetMaxDurationMinutes(int minutes)
    {
        if (MaxDurationMinutes == minutes)
        {
            return Task.CompletedTask;
        }
        MaxDurationMinutes = minutes;
        if (MaxDurationMinutes == 0)
        {
            return MaxDurationChanged.InvokeAsync();
        }
        else
        {
            return MaxDurationChanged.InvokeAsync(TimeSpan.FromMinutes(MaxDurationMinutes));
        }
    }
    /// <summary>
    /// Drops seconds and sub-second ticks, so 10:42:37.5 becomes 10:42:00; the result has
    /// Unspecified kind.
    /// </summary>
    static DateTime ToMinute(DateTime dt)
        => new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
    /// <summary>
    /// Interval is 0, so default(ScheduleTriggerType) is Interval, although the field starts at
    /// Daily.
    /// </summary>
    public enum ScheduleTriggerType : byte
    {
        Interval,
        Daily,
        Weekly,
        Monthly,
    }
}
