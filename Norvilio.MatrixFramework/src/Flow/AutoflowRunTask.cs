using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.AI;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Pool;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.Recognition;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// One run of a flow: the backlog the parameters take in, then the search by the flow's terms
/// for contacts and for groups; each page found goes on at once through the active nodes (filter,
/// intercept, filter of the consumers, touch; group filter, group members). Every platform step
/// is done by an account the pool hands out, within its limits; a step no account may do now
/// waits for one (at most <see cref="MaxAccountWait"/>).
/// On the virtual platform the steps run on the virtual network's generated users.
/// </summary>
public sealed partial class AutoflowRunTask(Autoflow flow, AutoflowStartParameters parameters, bool isScheduled) : AutoflowTask(flow)
{
    /// <summary>How long a step waits for an account before it is given up.</summary>
    public static TimeSpan MaxAccountWait { get; set; } = TimeSpan.FromMinutes(2);

    private readonly Dictionary<long, UnofficialUserInfo> _users = [];
    private readonly List<AutoflowEventLog> _events = [];
    private MatrixAccountPool _pool = null!;
    private IAIService? _ai;
    private IFaceRecognizer? _face;
    private AutoflowReport _report = null!;

    public AutoflowStartParameters Parameters => parameters;

    public override AutoflowNodeKind Nodes => parameters.GetNodeKinds();

    public override string Name => $"{Flow.BusinessScope.Name} ({Flow.Platform.Name})";

    public override MatrixTaskType Type => MatrixTaskType.Composite;

    private bool B2C => Flow.BusinessScope.BusinessType == BusinessType.B2C;

    protected override async Task ExecuteAsync()
    {
        _pool = Services.GetRequiredService<MatrixPoolState>().GetPool(Flow.PlatformId);
        _ai = Services.GetService<IAIService>();
        _face = Services.GetService<IFaceRecognizer>();
        try
        {
            await using (var db = Flow.CreateEventDbContext())
            {
                _report = new AutoflowReport
                {
                    Id = Id, No = await db.Reports.CountAsync() + 1, IsScheduled = isScheduled, Nodes = parameters.GetNodeKinds(),
                    StartedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                };
                db.Reports.Add(_report);
                await db.SaveChangesAsync();
            }
            await RunBacklogAsync();
            await RunGroupBacklogAsync();
            if (parameters.IsContactSearchActive)
                await SearchAsync();
            if (parameters.IsGroupSearchActive)
                await SearchGroupsAsync();
        }
        finally
        {
            await FlushAsync(end: true);
            Flow.EndRun(this);
        }
    }

    private async Task RunBacklogAsync()
    {
        var p = parameters;
        if (p.IsBusinessFilterActive && (p.BusinessFilter.IncludePending || p.BusinessFilter.IncludeImport))
            await HandleBusinessAsync(await SelectAsync(TargetRole.Business, x => x.FilterStatus == FilterStatus.None
                && (p.BusinessFilter.IncludePending && x.ImportTaskId == null || p.BusinessFilter.IncludeImport && x.ImportTaskId != null)), true);
        if (p.IsBusinessInterceptActive && (p.BusinessIntercept.IncludePending || p.BusinessIntercept.AllowRepeatIntercept))
            await InterceptAsync(await SelectAsync(TargetRole.Business, x => x.FilterStatus == FilterStatus.Allow
                && (p.BusinessIntercept.AllowRepeatIntercept || x.InterceptExecuteCount == 0)));
        if (B2C && p.IsConsumerFilterActive && (p.ConsumerFilter.IncludePending || p.ConsumerFilter.IncludeImport))
            await HandleConsumersAsync(await SelectAsync(TargetRole.Consumer, x => x.FilterStatus == FilterStatus.None
                && (p.ConsumerFilter.IncludePending && x.ImportTaskId == null || p.ConsumerFilter.IncludeImport && x.ImportTaskId != null)));
        if (p.IsContactTouchActive && (p.ContactTouch.IncludePending || p.ContactTouch.IncludeImport))
            await TouchAsync(await SelectAsync(TouchRole, x => x.FilterStatus == FilterStatus.Allow && x.TouchExecuteCount == 0
                && (p.ContactTouch.IncludePending || x.ImportTaskId != null)));
    }

    private TargetRole TouchRole => B2C ? TargetRole.Consumer : TargetRole.Business;

    private async Task SearchAsync()
    {
        foreach (var type in new[] { ContactSearchType.User, ContactSearchType.Page, ContactSearchType.Post, ContactSearchType.Tag })
        {
            if (!parameters.ContactSearch.HasSearchType(type))
                continue;
            var termType = type == ContactSearchType.Tag ? SearchTermType.Hashtag : SearchTermType.Keyword;
            var operation = type switch
            {
                ContactSearchType.User => MatrixOperationType.UserSearch,
                ContactSearchType.Page => MatrixOperationType.PageSearch,
                ContactSearchType.Post => MatrixOperationType.PostSearch,
                _ => MatrixOperationType.TagSearch,
            };
            foreach (var term in Flow.SearchTerms.Where(x => x.Type == termType && !x.IsDisabled).ToList())
            {
                for (var page = 0; ; page++)
                {
                    Cancellation.ThrowIfCancellationRequested();
                    var users = await UseAccountAsync(operation, account => PlatformSearchAsync(account, term.Term, page));
                    if (users is not { Count: > 0 })
                        break;
                    _report.SearchCount += users.Count;
                    var added = await AddContactsAsync(TargetRole.Business, users, AutoflowNodeKind.ContactSearch, operation, term.Term, null);
                    if (parameters.ContactSearch.AfterDoFilter)
                        await HandleBusinessAsync(added, false);
                    await FlushAsync();
                }
            }
        }
    }

    /// <summary>
    /// Filters the business contacts, then intercepts from and touches the allowed ones, as the
    /// filter's next steps say.
    /// </summary>
    private async Task HandleBusinessAsync(List<long> ids, bool backlog)
    {
        if (ids.Count == 0 || !parameters.IsBusinessFilterActive)
            return;
        var allowed = await FilterAsync(TargetRole.Business, ids, Flow.Options.BusinessFilterOptions);
        if (parameters.BusinessFilter.AfterDoIntercept && parameters.IsBusinessInterceptActive)
            await InterceptAsync(allowed);
        if (parameters.BusinessFilter.AfterDoTouch && parameters.IsContactTouchActive && !B2C)
            await TouchAsync(allowed);
    }

    private async Task HandleConsumersAsync(List<long> ids)
    {
        if (ids.Count == 0 || !parameters.IsConsumerFilterActive)
            return;
        var allowed = await FilterAsync(TargetRole.Consumer, ids, Flow.Options.ConsumerFilterOptions);
        if (parameters.ConsumerFilter.AfterDoTouch && parameters.IsContactTouchActive)
            await TouchAsync(allowed);
    }

    private async Task<List<long>> FilterAsync(TargetRole role, List<long> ids, AutoflowContactFilterOptions options)
    {
        var scope = Flow.BusinessScope;
        Func<string, bool>? inRegions = scope.Regions.Count == 0 ? null : code => scope.Regions.Any(r => r.Contains(code));
        var languages = scope.Languages.Select(x => x.TwoLetterISOLanguageName).ToHashSet();
        var today = DateOnly.FromDateTime(DateTime.Today);
        var allowed = new List<long>();
        foreach (var id in ids)
        {
            Cancellation.ThrowIfCancellationRequested();
            await using var db = Flow.CreateEventDbContext();
            var contact = await db.Contacts.FindAsync(id);
            ContactFilterStateEntity? state = role == TargetRole.Consumer
                ? await db.ConsumerFilterStates.FindAsync(id) : await db.BusinessFilterStates.FindAsync(id);
            if (contact == null || state == null || state.FilterStatus != FilterStatus.None)
                continue;
            int? score = null;
            if (options.NeedsMatchScore() && _ai != null)
            {
                score = (await _ai.BloggerMatchAsync(new BloggerMatchRequest
                {
                    TopicDescription = scope.Description, Nickname = contact.Name, Bio = contact.Bio,
                    BusinessMode = scope.BusinessType == BusinessType.B2B ? BusinessMode.B2B : default,
                }, Cancellation)).Value;
            }
            if (contact.Region == null && options.Region != FilterMode.None && _ai != null)
            {
                var region = (await _ai.BloggerRegionRecognizeAsync(new BloggerRegionRecognizeRequest { Nickname = contact.Name, Bio = contact.Bio }, Cancellation)).Value;
                contact.Region = string.IsNullOrEmpty(region) ? null : region;
            }
            if ((options.Gender.Mode != FilterMode.None || options.Age.Mode != FilterMode.None) && contact.Gender == null && _face != null
                && contact.AvatarUrl is { } avatar && avatar.StartsWith("data:") && avatar.IndexOf(";base64,") is var at and > 0)
            {
                var face = await _face.RecognizeAsync(new FaceRecognizeRequest { Image = avatar[(at + 8)..] }, Cancellation);
                contact.Gender = face?.Gender ?? Gender.Unknown;
                if (face?.Age is { } age)
                    contact.Birthday = today.AddYears(-age);
            }
            var (status, reason) = options.Evaluate(contact, score, inRegions, languages, today);
            state.FilterStatus = status;
            state.FilterScore = score;
            state.FilterDeniedReason = reason;
            state.FilteredAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            await db.SaveChangesAsync();
            CountDecision(status);
            if (status == FilterStatus.Allow)
                allowed.Add(id);
            Log(role == TargetRole.Consumer ? AutoflowNodeKind.ConsumerFilter : AutoflowNodeKind.BusinessFilter, role, contact, MatrixOperationType.None,
                x => { x.FilterStatus = status; x.FilterScore = score; x.FilterDeniedReason = reason; });
        }
        await FlushAsync();
        return allowed;
    }

    /// <summary>
    /// Takes the followers (and the other chosen relations) of the contacts: consumers in B2C,
    /// more business contacts in B2B.
    /// </summary>
    private async Task InterceptAsync(List<long> ids)
    {
        var role = B2C ? TargetRole.Consumer : TargetRole.Business;
        foreach (var id in ids)
        {
            foreach (var type in Enum.GetValues<ContactInterceptType>().Distinct())
            {
                if (type == ContactInterceptType.None || !parameters.BusinessIntercept.HasInterceptType(type))
                    continue;
                Cancellation.ThrowIfCancellationRequested();
                var operation = type switch
                {
                    ContactInterceptType.Follower => MatrixOperationType.InterceptFollowerOperation,
                    ContactInterceptType.Following or ContactInterceptType.SuggestedUser => MatrixOperationType.InterceptFollowingOperation,
                    ContactInterceptType.Friend => MatrixOperationType.InterceptFriendOperation,
                    ContactInterceptType.PostLiker => MatrixOperationType.InterceptPostLikeOperation,
                    _ => MatrixOperationType.InterceptPostCommentOperation,
                };
                var users = await UseAccountAsync(operation, _ => Task.FromResult(PlatformRelated(id, type)));
                if (users == null)
                    return;
                _report.InterceptCount += users.Count;
                var added = await AddContactsAsync(role, users, AutoflowNodeKind.BusinessIntercept, operation, null, id);
                await using (var db = Flow.CreateEventDbContext())
                    await db.BusinessFilterStates.Where(x => x.ContactId == id).ExecuteUpdateAsync(x => x.SetProperty(s => s.InterceptExecuteCount, s => s.InterceptExecuteCount + 1));
                if (parameters.BusinessIntercept.AfterDoFilter)
                    await FilterInterceptedAsync(added);
                await FlushAsync();
            }
        }
    }

    /// <summary>Counts a filter's decision (a contact's or a group's) in the run's report.</summary>
    private void CountDecision(FilterStatus status)
        => _ = status switch
        {
            FilterStatus.Allow => _report.AllowedCount++,
            FilterStatus.Deny => _report.DeniedCount++,
            _ => _report.ReviewCount++,
        };

    /// <summary>
    /// Filters contacts just intercepted (from a contact or a group): consumers in B2C, business
    /// contacts in B2B while the business filter is active, as the start dialogs show it.
    /// </summary>
    private Task FilterInterceptedAsync(List<long> added)
        => B2C ? HandleConsumersAsync(added)
            : parameters.IsBusinessFilterActive ? FilterAsync(TargetRole.Business, added, Flow.Options.BusinessFilterOptions) : Task.CompletedTask;

    private async Task TouchAsync(List<long> ids)
    {
        var role = TouchRole;
        foreach (var id in ids)
        {
            foreach (var type in new[] { TouchType.DirectMessage, TouchType.PostComment, TouchType.Follow, TouchType.PostLike })
            {
                if (!parameters.ContactTouch.HasType(type))
                    continue;
                Cancellation.ThrowIfCancellationRequested();
                var operation = type switch
                {
                    TouchType.DirectMessage => MatrixOperationType.PersonalLetter,
                    TouchType.PostComment => MatrixOperationType.Comment,
                    TouchType.Follow => MatrixOperationType.Follow,
                    _ => MatrixOperationType.Like,
                };
                await using var db = Flow.CreateEventDbContext();
                var contact = await db.Contacts.FindAsync(id);
                if (contact == null)
                    break;
                var text = type is TouchType.DirectMessage or TouchType.PostComment ? $"Hi {contact.Name}, {Flow.BusinessScope.Name}" : null;
                var result = await UseAccountAsync(operation, account => Task.FromResult<(MatrixAccount, TouchErrorCode)?>(PlatformTouch(account, contact, operation)), record: false);
                if (result == null)
                    return;
                var (account, error) = result.Value;
                _pool.Record(account, operation, error == TouchErrorCode.None, Id);
                if (error == TouchErrorCode.RateLimited)
                {
                    await _pool.LockoutAsync(account, LockoutReason.TouchRateLimit, operation);
                    await Flow.AddRiskRecordAsync(new RiskRecord
                    {
                        AccountId = account.Id, OperationType = operation, LockReason = LockoutReason.TouchRateLimit, Severity = RiskSeverity.Medium,
                        LockoutAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                        LockoutEndAt = DateTimeOffset.UtcNow.Add(_pool.UsageOptions.LockoutSettings.GetDuration(LockoutReason.TouchRateLimit)).ToUnixTimeSeconds(),
                    });
                    _ = Services.GetService<SourceGeneration.ActionDispatcher.IActionDispatcher>()?.Notify(new AutoflowRiskTriggerEvent(Flow));
                    _report.RiskCount++;
                }
                var status = error == TouchErrorCode.None ? TouchStatus.Succeeded : TouchStatus.Failed;
                _ = status == TouchStatus.Succeeded ? _report.TouchSuccessCount++ : _report.TouchFailedCount++;
                if (role == TargetRole.Consumer)
                    await db.ConsumerFilterStates.Where(x => x.ContactId == id).ExecuteUpdateAsync(x => x.SetProperty(s => s.TouchExecuteCount, s => s.TouchExecuteCount + 1));
                else
                    await db.BusinessFilterStates.Where(x => x.ContactId == id).ExecuteUpdateAsync(x => x.SetProperty(s => s.TouchExecuteCount, s => s.TouchExecuteCount + 1));
                Log(AutoflowNodeKind.Touch, role, contact, operation, x =>
                {
                    x.TouchStatus = status; x.TouchErrorCode = error; x.MessageText = text; x.AccountId = account.Id;
                });
            }
            await FlushAsync();
        }
    }

    /// <summary>
    /// Rents an account for the operation (waiting while none may do it now), does the step and
    /// counts the use; null when no account came in time.
    /// </summary>
    private async Task<T?> UseAccountAsync<T>(MatrixOperationType operation, Func<MatrixAccount, Task<T>> step, bool record = true)
    {
        var until = DateTimeOffset.Now + MaxAccountWait;
        MatrixAccount? account;
        while ((account = _pool.Rent(operation)) == null)
        {
            if (DateTimeOffset.Now >= until)
            {
                Tracer?.Warning($"没有账号可以执行 {operation}（账号已达上限或被锁定）");
                return default;
            }
            await Task.Delay(TimeSpan.FromMilliseconds(500), Cancellation);
        }
        try
        {
            var result = await step(account);
            if (record)
                _pool.Record(account, operation, true, Id);
            return result;
        }
        finally
        {
            _pool.Return(account);
        }
    }

    private List<UnofficialUserInfo> PlatformRelated(long userId, ContactInterceptType type)
        => Flow.PlatformId == SocialPlatformId.Virtual
            ? [.. VirtualSocialNetwork.GetRelatedUsers(userId, type.ToString())]
            : throw new NotSupportedException($"{Flow.Platform.Name} 的截流暂不支持");

    private (MatrixAccount, TouchErrorCode) PlatformTouch(MatrixAccount account, SocialContactEntity contact, MatrixOperationType operation)
    {
        if (Flow.PlatformId != SocialPlatformId.Virtual)
            throw new NotSupportedException($"{Flow.Platform.Name} 的触达暂不支持");
        var result = VirtualSocialNetwork.Touch(account.Id, new UnofficialUserInfo { Id = contact.Id, CanMessage = contact.CanMessage, IsPrivate = contact.IsPrivate },
            operation == MatrixOperationType.PersonalLetter);
        return (account, result switch
        {
            VirtualTouchResult.Done => TouchErrorCode.None,
            VirtualTouchResult.RateLimited => TouchErrorCode.RateLimited,
            _ => TouchErrorCode.CannotMessage,
        });
    }

    /// <summary>
    /// Keeps the users and their state in the role; returns the ids new to the role.
    /// </summary>
    private async Task<List<long>> AddContactsAsync(TargetRole role, IReadOnlyList<UnofficialUserInfo> users, AutoflowNodeKind node,
        MatrixOperationType operation, string? keyword, long? sourceId)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var added = new List<long>();
        await using var db = Flow.CreateEventDbContext();
        // A member's source is its group, any other intercepted contact's the contact it came from.
        var source = sourceId is not { } sid ? null : operation == MatrixOperationType.InterceptGroupMemberOperation
            ? await db.GroupFilterStates.Where(x => x.GroupId == sid).Select(x => new SocialTarget { Id = x.GroupId, Name = x.Name, Username = x.Username }).FirstOrDefaultAsync()
            : await db.Contacts.Where(x => x.Id == sid).Select(x => new SocialTarget { Id = x.Id, Name = x.Name, Username = x.Username }).FirstOrDefaultAsync();
        foreach (var user in users.DistinctBy(x => x.Id))
        {
            var contact = await db.Contacts.FindAsync(user.Id);
            if (contact == null)
                db.Contacts.Add(contact = new SocialContactEntity { Id = user.Id, CreatedAt = now });
            contact.Name = user.Name; contact.Username = user.Username; contact.AvatarUrl = user.AvatarUrl; contact.Bio = user.Bio;
            contact.Region ??= user.Region; contact.Language = user.Language; contact.PostCount = user.PostCount;
            contact.FollowerCount = user.FollowerCount; contact.FollowingCount = user.FollowingCount; contact.FriendCount = user.FriendCount;
            contact.IsPrivate = user.IsPrivate; contact.IsVerified = user.IsVerified; contact.IsBusiness = user.IsBusiness;
            contact.IsSeller = user.IsSeller; contact.CanMessage = user.CanMessage; contact.LastActiveAt = user.LastActiveAt;
            contact.UpdatedAt = now;
            var exists = role == TargetRole.Consumer
                ? await db.ConsumerFilterStates.AnyAsync(x => x.ContactId == user.Id)
                : await db.BusinessFilterStates.AnyAsync(x => x.ContactId == user.Id);
            if (!exists)
            {
                ContactFilterStateEntity state = role == TargetRole.Consumer ? new ConsumerFilterStateEntity() : new BusinessFilterStateEntity();
                state.ContactId = user.Id; state.FlowId = Flow.Id; state.CreatedAt = now; state.SourceId = sourceId;
                db.Add(state);
                added.Add(user.Id);
                _report.NewContactCount++;
            }
            Log(node, role, contact, operation, x =>
            {
                x.Keyword = keyword; x.SourceId = sourceId; x.SourceName = source?.Name; x.SourceUsername = source?.Username;
            });
        }
        await db.SaveChangesAsync();
        return added;
    }

    private async Task<List<long>> SelectAsync(TargetRole role, System.Linq.Expressions.Expression<Func<ContactFilterStateEntity, bool>> predicate)
    {
        await using var db = Flow.CreateEventDbContext();
        IQueryable<ContactFilterStateEntity> states = role == TargetRole.Consumer ? db.ConsumerFilterStates : db.BusinessFilterStates;
        return await states.Where(predicate).Select(x => x.ContactId).ToListAsync();
    }

    private void Log(AutoflowNodeKind node, TargetRole role, SocialContactEntity contact, MatrixOperationType operation, Action<AutoflowEventLog> set)
    {
        var log = new AutoflowEventLog
        {
            TaskId = Id, NodeKind = node, OperationType = operation, TargetType = TargetType.Default, TargetRole = role, TargetId = contact.Id,
            Name = contact.Name, Username = contact.Username, AvatarUrl = contact.AvatarUrl, CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        };
        log.SetProfile(contact);
        Add(log, set);
    }

    /// <summary>Keeps the event, with what the step sets, until the next flush.</summary>
    private void Add(AutoflowEventLog log, Action<AutoflowEventLog> set)
    {
        set(log);
        lock (_events) _events.Add(log);
    }

    /// <summary>
    /// Saves the waiting events and the report, tells the screens and refreshes the counts.
    /// </summary>
    private async Task FlushAsync(bool end = false)
    {
        List<AutoflowEventLog> events;
        lock (_events)
        {
            events = [.. _events];
            _events.Clear();
        }
        if (_report == null)
            return;
        await using (var db = Flow.CreateEventDbContext())
        {
            db.EventLogs.AddRange(events);
            if (end)
                _report.EndedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            db.Reports.Update(_report);
            await db.SaveChangesAsync(CancellationToken.None);
        }
        if (events.Count > 0)
            Flow.OnEvents(events);
        await Flow.Counter.RefreshAsync(Flow, CancellationToken.None);
    }
}
