/*
 * Turns Unix timestamps and time spans into display strings, using Chinese or English text
 * depending on the current UI culture. Each timestamp method returns empty for zero or negative
 * input. It reads values above a fixed bound as milliseconds and the rest as seconds, then
 * converts to local time before formatting. The two span methods share thresholds and rounding:
 * one returns finished text, the other the number and unit separately.
 */
using System;
using System.Globalization;

namespace Norvilio;

public static class UnixTimeExtensions
{
    /// <summary>
    /// The DateTimeOffset constructor takes its offset from the Kind: Utc gets zero, while Local or
    /// Unspecified gets the machine's local offset.
    /// </summary>
    public static long ToUnixTimeSeconds(this DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();

    public static string ToDisplayRecentTime(this long? ts)
    {
        // A missing value displays as empty, like a non-positive one.
        if (!ts.HasValue) return string.Empty;

        return ToDisplayRecentTime(ts.Value);
    }

    public static string ToDisplayRecentTime(this long ts)
    {
        // Chinese text is used for the neutral "zh" culture or any name starting "zh-"; the
        // current culture is checked only when the UI culture is null.
        var isCn = (CultureInfo.CurrentUICulture?.Name ??
                    CultureInfo.CurrentCulture?.Name) is { } name &&
                   (name == "zh" || name.StartsWith("zh-"));
        if (ts <= 0) return string.Empty;

        DateTimeOffset date;

        // 统一时区处理
        if (ts > 253402185600L)  // 毫秒（13位）
            date = DateTimeOffset.FromUnixTimeMilliseconds(ts).ToLocalTime();
        else  // 秒（10位）
            date = DateTimeOffset.FromUnixTimeSeconds(ts).ToLocalTime();

        var now = DateTimeOffset.Now;
        // A future timestamp gives a negative gap, which is under one minute and so displays as
        // just now.
        var diff = now - date;

        // 智能相对时间
        if (diff < TimeSpan.FromMinutes(1))
            return isCn ? "刚刚" : "just now";
        // Uses the minute component and drops seconds, so a 45 min 30 s gap gives "45 mins ago".
        if (diff <= TimeSpan.FromHours(1))
            return isCn ? $"{diff.Minutes} 分钟前" : $"{diff.Minutes} min{(diff.Minutes > 1 ? "s" : "")} ago";
        if (diff <= TimeSpan.FromDays(1))
            return isCn ? $"{diff.Hours} 小时前" : $"{diff.Hours} hour{(diff.Hours > 1 ? "s" : "")} ago";
        // Any gap over one day and up to two days reads as yesterday, whatever the calendar day.
        if (diff <= TimeSpan.FromDays(2))
            return isCn ? "昨天" : "yesterday";
        if (diff <= TimeSpan.FromDays(30))
            return isCn ? $"{diff.Days} 天前" : $"{diff.Days} days ago";

        // 超过30天：按月计算
        if (diff.TotalDays < 365)
        {
            // Months are 30-day blocks rounded down, so a 95-day gap gives 3 months.
            var months = (int)Math.Floor(diff.TotalDays / 30);
            return isCn ? $"{months} 个月前" : $"{months} month{(months > 1 ? "s" : "")} ago";
        }

        // 超过1年：若不同年按年份差返回，否则按年计算
        if (now.Year > date.Year)
        {
            // Counts calendar years, so a date two calendar years back gives 2 even if fewer than
            // 730 days passed.
            var yearDiff = now.Year - date.Year;
            return isCn ? $"{yearDiff} 年前" : $"{yearDiff} year{(yearDiff > 1 ? "s" : "")} ago";
        }

        // Reached only when 365 or more days fall within one calendar year, as in a leap year,
        // which gives 1.
        var years = (int)Math.Floor(diff.TotalDays / 365);
        return isCn ? $"{years}年前" : $"{years} year{(years > 1 ? "s" : "")} ago";
    }

    public static string ToDisplayDateTime(this long ts)
    {
        if (ts <= 0) return string.Empty;

        DateTimeOffset dto;
        // 统一时区处理
        if (ts > 253402185600L)  // 毫秒（13位）
            dto = DateTimeOffset.FromUnixTimeMilliseconds(ts).ToLocalTime();
        else  // 秒（10位）
            dto = DateTimeOffset.FromUnixTimeSeconds(ts).ToLocalTime();

        // Today's timestamps show only the time, this year's show month and day, and older ones
        // show only the date.
        if (dto.Date == DateTime.Now.Date)
            return dto.ToString("HH:mm:ss");
        if (dto.Year == DateTime.Now.Year)
            return dto.ToString("MM-dd HH:mm");
        return dto.ToString("yyyy-MM-dd");
    }

    public static string ToDisplayLongDateTime(this long ts, bool monthOnly = false)
    {
        var formater = monthOnly ? "MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss";

        if (ts <= 0) return string.Empty;

        DateTimeOffset dto;
        // 统一时区处理
        if (ts > 253402185600L)  // 毫秒（13位）
        {
            dto = DateTimeOffset.FromUnixTimeMilliseconds(ts);
            dto = dto.ToLocalTime();
            return dto.ToString(formater);
        }
        else  // 秒（10位）
        {
            dto = DateTimeOffset.FromUnixTimeSeconds(ts);
            dto = dto.ToLocalTime();
            return dto.ToString(formater);
        }
    }

    public static string ToDisplayLongDate(this long ts)
    {
        if (ts <= 0) return string.Empty;

        DateTimeOffset dto;

        // 统一时区处理
        if (ts > 253402185600L)  // 毫秒（13位）
        {
            dto = DateTimeOffset.FromUnixTimeMilliseconds(ts);
            dto = dto.ToLocalTime();
            return dto.ToString("yyyy-MM-dd");
        }
        else  // 秒（10位）
        {
            dto = DateTimeOffset.FromUnixTimeSeconds(ts);
            dto = dto.ToLocalTime();
            return dto.ToString("yyyy-MM-dd");
        }
    }

    public static string ToDisplayText(this TimeSpan timespan)
    {
        if (timespan == TimeSpan.Zero)
            return string.Empty;

        // Duration drops the sign, so a negative span displays like its positive counterpart.
        var duration = timespan.Duration();
        var cultureName = CultureInfo.CurrentUICulture?.Name ?? CultureInfo.CurrentCulture?.Name ?? "";
        var isCn = cultureName.StartsWith("zh", StringComparison.OrdinalIgnoreCase);

        // < 1 分钟：显示秒
        if (duration.TotalMinutes < 1)
        {
            // Seconds round up, so a 0.2 s span shows as "1 s".
            var secs = (int)Math.Ceiling(duration.TotalSeconds);
            return isCn ? $"{secs} 秒" : $"{secs} s";
        }

        // ≤ 3 小时：显示分钟
        var totalHours = duration.TotalHours;
        if (totalHours <= 3)
        {
            // Spans up to and including three hours show minutes rounded up: 61 seconds gives "2
            // min", and exactly three hours gives "180 min".
            var mins = Math.Ceiling(duration.TotalMinutes);
            return isCn ? $"{mins} 分钟" : $"{mins} min";
        }

        // > 3 小时：显示小时
        var hours = Math.Ceiling(totalHours);
        // Past three hours, hours round up, so 3 h 1 min gives "4 h".
        return isCn ? $"{hours} 小时" : $"{hours} h";
    }

    /// <summary>
    /// Returns the count and puts the unit in the out parameter. Zero gives 0 with an empty unit,
    /// and the English units are "s", "mins" and "hours".
    /// </summary>
    public static int ToDisplayText(this TimeSpan timespan, out string unit)
    {
        if (timespan == TimeSpan.Zero)
        {
            unit = string.Empty;
            return 0;
        }

        var duration = timespan.Duration();
        var cultureName = CultureInfo.CurrentUICulture?.Name ?? CultureInfo.CurrentCulture?.Name ?? "";
        var isCn = cultureName.StartsWith("zh", StringComparison.OrdinalIgnoreCase);

        if (duration.TotalMinutes < 1)
        {
            unit = isCn ? "秒" : "s";
            return (int)Math.Ceiling(duration.TotalSeconds);
        }

        var totalHours = duration.TotalHours;
        if (totalHours <= 3)
        {
            unit = isCn ? "分钟" : "mins";
            return (int)Math.Ceiling(duration.TotalMinutes);
        }

        unit = isCn ? "小时" : "hours";
        return (int)Math.Ceiling(totalHours);
    }
}
