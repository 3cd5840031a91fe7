/*
 * Shows per-account operation counts for an automation flow in a Fluent UI data grid, with a task
 * list beside it that narrows the counts to one task. On each grid fetch, ItemsProvider loads
 * every matching usage record from the usage database into memory and sums Amount per account into
 * string-keyed buckets. It then asks the flow's algorithm provider for quotas and builds one
 * AccountStatsViewModel per account on the requested page. Picking a task in the side list stores
 * its id in TaskId and forces the grid to fetch again, so TaskId is the state that drawing and
 * data loading share.
 */
using Norvilio.Autorun.Components.Accounts;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;

namespace Norvilio.Autorun.Components.Flow;

public class AccountUsage1MonthView : ComponentBase, IDisposable
{
    /// <summary>
    /// Injected ahead of the layout on every render; it evens out the inline padding of header and
    /// body cells and stretches the header sort buttons to the full column width.
    /// </summary>
    private const string StyleMarkup = "<style>\r\n    th, td {\r\n        padding-inline: 8px !important;\r\n    }\r\n\r\n        th .col-title {\r\n            padding-inline: 0px !important;\r\n        }\r\n\r\n        th fluent-button {\r\n            width: 100% !important;\r\n        }\r\n\r\n            th fluent-button::part(control) {\r\n                padding: 0;\r\n            }\r\n</style>\r\n\r\n";

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    /// <summary>
    /// Must be set before OnInitialized runs, since that method opens the database context from
    /// Flow.UsageDbFactory.
    /// </summary>
    [Parameter]
    public Autoflow Flow { get; set; } = null!;
    /// <summary>
    /// Filled by the component reference capture in BuildRenderTree; ItemsProvider passes it to
    /// ApplyColumnFiltersAsync and TaskChanged refreshes it.
    /// </summary>
    private FluentDataGrid<AccountStatsViewModel> DataGrid = null!;
    private GridItemsProvider<AccountStatsViewModel> ItemsProvider = null!;
    /// <summary>
    /// One context for the component's whole life, shared by every ItemsProvider call and disposed
    /// in Dispose.
    /// </summary>
    private MatrixUsageDbContext DbContext = null!;
    /// <summary>
    /// Null means records from all tasks are counted; otherwise only records whose TaskId matches.
    /// </summary>
    private long? TaskId;

    protected override void OnInitialized()
    {
        DbContext = Flow.UsageDbFactory.CreateDbContext();
        ItemsProvider = async (query) =>
        {
            var filter = await query.ApplyFiltersAsync().ApplyColumnFiltersAsync(DataGrid);
            var sortBy = query.GetSortByProperties();
            // This list alone decides which rows appear and how many there are; usage records of
            // other accounts are still summed below but never displayed.
            var accountIds = await this.Flow.SelectAccountIds(filter.AccountIds, filter.Weights).ToListAsync();
            // Copied once so the record filter and quota lookups in this fetch all use the same
            // task, even if TaskChanged runs during an await.
            var taskId = this.TaskId;

            // 组合 key
            static string ACCOUNTID_IDENTITY(Guid? accountId) => $"id:AccountId:{accountId}";
            // Every key embeds the account id, so each bucket name is distinct within its
            // account's inner dictionary.
            static string AMOUNT_IDENTITY(MatrixOperationType type, Guid? accountId) => $"op:Amount:Type:{type}:Account:{accountId}";
            static string STORY_IDENTITY(Guid? accountId) => $"op:Story:Account:{accountId}";
            static string POSTING_IDENTITY(Guid? accountId) => $"op:Posting:Account:{accountId}";
            static string LIMIT_IDENTITY(MatrixOperationType type, Guid accountId) => $"op:Limit:Type:{type}:Account:{accountId}";

            var queryable = DbContext.AccountUsages.AsNoTracking();
            // Together with the next two filters this keeps records with start <= CreationTime <
            // close; a missing bound leaves that side open.
            if (taskId is long tid) queryable = queryable.Where(x => x.TaskId == tid);
            if (filter.StartTime is DateTimeOffset start_time) queryable = queryable.Where(x => x.CreationTime >= start_time);
            if (filter.CloseTime is DateTimeOffset close_time) queryable = queryable.Where(x => x.CreationTime < close_time);

            // 过滤记录
            var records = await queryable
                .ToListAsync();

            // Outer key is the record's nullable AccountId; records without an account collect
            // under the null key and are skipped when quotas are applied.
            var result = new Dictionary<Guid?, Dictionary<string, long>>();
            void update(Guid? accountId, string identity, long amount)
            {
                if (!result.TryGetValue(accountId, out var dict))
                {
                    dict = [];
                    result[accountId] = dict;
                }
                // Adds to the running sum, starting from 0 for a new key; records of amounts 3 and
                // 2 on the same bucket give 5.
                dict[identity] = dict.GetValueOrDefault(identity) + amount;
            }


            // 执行数量
            foreach (var record in records)
            {
                // Each record adds its Amount to the account total, to its own operation-type
                // bucket, and to exactly one of the Posting or Story buckets, chosen by whether
                // its type is a data-collect operation.
                var accountId = record.AccountId;
                update(accountId, ACCOUNTID_IDENTITY(accountId), record.Amount);
                update(accountId, AMOUNT_IDENTITY(record.Type, accountId), record.Amount);

                // 内容
                if (!record.Type.IsDataCollectOperation())
                    update(accountId, POSTING_IDENTITY(accountId), record.Amount);

                // 任务内容
                if (record.Type.IsDataCollectOperation())
                    update(accountId, STORY_IDENTITY(accountId), record.Amount);
            }

            // 是否到达上限
            foreach (var (accountId, data) in result)
            {
                // Skipped because GetQuotaAsync needs a non-null Guid.
                if (accountId == null) continue;
                // With no task selected, or an id not found in Flow.Tasks, the quota lookup falls
                // back to MatrixTaskType.SingleItem.
                var taskType = this.TaskId is long tid2 ? Flow.Tasks.FirstOrDefault(x => x.Id == tid2)?.Type : null;
                var quota = await Flow.AlgorithmProvider.GetQuotaAsync(accountId.Value, taskType ?? MatrixTaskType.SingleItem, taskId);
                foreach (var (type, num) in quota)
                {
                    var amount = data.GetValueOrDefault(AMOUNT_IDENTITY(type, accountId.Value));
                    // Stores 1 when the summed amount has reached the quota; amount 5 against
                    // quota 5 gives 1, amount 4 gives 0. A type with no records counts as 0, so a
                    // quota of 0 also gives 1.
                    data[LIMIT_IDENTITY(type, accountId.Value)] = amount >= num ? 1 : 0;
                }
            }


            // 统计
            async Task<AccountStatsViewModel> ToViewModel(Guid accountId)
            {
                // An account with no matching records gets an empty dictionary, so every count
                // below comes out as 0.
                var accountIdValues = result.GetValueOrDefault(accountId) ?? [];
                var taskType = this.TaskId is long tid2 ? Flow.Tasks.FirstOrDefault(x => x.Id == tid2)?.Type : null;

                var quota = await Flow.AlgorithmProvider.GetQuotaAsync(accountId, taskType ?? MatrixTaskType.SingleItem, taskId);

                // Each Limit flag here is true when the quota holds an entry above zero for that
                // operation type, regardless of the counts.
                var viewModel = new AccountStatsViewModel
                {
                    AccountId = accountId,
                    Account = (await Matrix.GetAccountAsync(accountId))!,

                    MessageSuccessCount = accountIdValues.GetValueOrDefault(AMOUNT_IDENTITY(MatrixOperationType.PersonalLetter_Success, accountId)),
                    MessageFailureCount = accountIdValues.GetValueOrDefault(AMOUNT_IDENTITY(MatrixOperationType.PersonalLetter_Failure, accountId)),
                    MessageSuccessLimit = quota.TryGetValue(MatrixOperationType.PersonalLetter_Success, out var messageSuccessQuota) && messageSuccessQuota > 0,
                    MessageFailureLimit = quota.TryGetValue(MatrixOperationType.PersonalLetter_Failure, out var messageFailureQuota) && messageFailureQuota > 0,

                    CommentSuccessCount = accountIdValues.GetValueOrDefault(AMOUNT_IDENTITY(MatrixOperationType.Comment_Success, accountId)),
                    CommentFailureCount = accountIdValues.GetValueOrDefault(AMOUNT_IDENTITY(MatrixOperationType.Comment_Failure, accountId)),
                    CommentSuccessLimit = quota.TryGetValue(MatrixOperationType.Comment_Success, out var commentSuccessQuota) && commentSuccessQuota > 0,
                    CommentFailureLimit = quota.TryGetValue(MatrixOperationType.Comment_Failure, out var commentFailureQuota) && commentFailureQuota > 0,

                    FollowCount = accountIdValues.GetValueOrDefault(AMOUNT_IDENTITY(MatrixOperationType.Follow, accountId)),
                    FollowLimit = quota.TryGetValue(MatrixOperationType.Follow, out var followQuota) && followQuota > 0,

                    LikeCount = accountIdValues.GetValueOrDefault(AMOUNT_IDENTITY(MatrixOperationType.Like, accountId)),
                    LikeLimit = quota.TryGetValue(MatrixOperationType.Like, out var likeQuota) && likeQuota > 0,

                    CollectCount = accountIdValues.GetValueOrDefault(STORY_IDENTITY(accountId)),
                    CollectLimit = quota.TryGetValue(MatrixOperationType.Collect, out var collectQuota) && collectQuota > 0,
                };

                return viewModel;
            }

            // Only the page the grid asked for is turned into view models, so quota and account
            // lookups in ToViewModel run just for those ids.
            var (items, totalItemCount) = await accountIds.GetPageAsync(query, x => ToViewModel(x.accountId))!;
            // Accounts that Matrix cannot resolve are dropped, while TotalItemCount still includes
            // them. Sorting by WeightLevel relies on Account being set, so ToViewModel sets it.
            var rows = items.Where(x => x.Account != null).ToList();
            return new GridItemsProviderResult<AccountStatsViewModel>
            {
                Items = rows,
                TotalItemCount = totalItemCount,
            };
        };
    }

    /// <summary>
    /// Wired to the task list's SelectedItemChanged; storing the id first makes the refreshed fetch
    /// read the new task.
    /// </summary>
    private Task TaskChanged(long? id)
    {
        TaskId = id;
        return DataGrid.RefreshDataAsync(true);
    }

    public void Dispose()
    {
        DbContext.Dispose();
    }

    [Inject]
    private MatrixState Matrix { get; set; } = null!;
    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// Lays out the grid in a flexible left pane and the task list in a fixed 160px right pane.
    /// Sequence numbers are fixed literals, which lets the renderer match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, StyleMarkup);
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "flex w-full h-full");
        builder.AddAttribute(3, "style", Style);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "w-full h-full scroll-container pt-3 px-4 select-text min-w-0");
        builder.AddAttribute(6, "style", "overflow-x:auto");
        builder.OpenComponent<FluentDataGrid<AccountStatsViewModel>>(7);
        builder.AddComponentParameter(8, "ItemsProvider", ItemsProvider);
        builder.AddComponentParameter(9, "Class", "w-full h-full");
        builder.AddComponentParameter(10, "ShowHover", true);
        builder.AddComponentParameter(11, "RowSize", DataGridRowSize.Medium);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)BuildColumns);
        // Runs when the grid is rendered, so DataGrid is null until the first render finishes.
        builder.AddComponentReferenceCapture(13, value => DataGrid = (FluentDataGrid<AccountStatsViewModel>)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(14, "\r\n    ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "h-full border-l-1 border-gray-200 shrink-0");
        builder.AddAttribute(17, "style", "width:160px");
        builder.OpenComponent<AutoflowTaskList>(18);
        builder.AddComponentParameter(19, "Flow", Flow);
        // SelectedItem and SelectedItemChanged form a two-way binding: the list shows TaskId and
        // reports picks back through TaskChanged.
        builder.AddComponentParameter(20, "SelectedItem", TaskId);
        builder.AddComponentParameter(21, "SelectedItemChanged", EventCallback.Factory.Create<long?>(this, TaskChanged));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The account and level columns and the collect column are always added; the message, comment,
    /// follow and like columns only when Flow.PlatformSupports reports the platform supports that
    /// operation.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<AccountStatsViewModel>>(0);
        builder.AddComponentParameter(1, "Title", "账号");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment<AccountStatsViewModel>)(context => cell =>
        {
            cell.OpenComponent<AccountHeader>(0);
            cell.AddComponentParameter(1, "Account", context.Account);
            cell.AddComponentParameter(2, "Tooltip", true);
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        // Sorting by level reads Account.WeightLevel, so every row passed to the grid needs
        // Account set.
        AddSortableColumn(builder, 3, "级别", "75px", "75px", x => x.Account.WeightLevel, context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "text-sm");
            cell.AddContent(2, context.Account.WeightLevel.ToShortDisplayText());
            cell.CloseElement();
        });

        if (Flow.PlatformSupports.IsOperationSupport(MatrixOperationType.PersonalLetter))
        {
            AddSortableColumn(builder, 4, "私信成功", "100px", "90px", x => x.MessageSuccessCount, CountCell("text-success", x => x.MessageSuccessCount));
            AddSortableColumn(builder, 5, "私信失败", "100px", "90px", x => x.MessageFailureCount, CountCell("text-error", x => x.MessageFailureCount));
        }

        if (Flow.PlatformSupports.IsOperationSupport(MatrixOperationType.Comment))
        {
            AddSortableColumn(builder, 6, "评论成功", "90px", "90px", x => x.CommentSuccessCount, CountCell("text-success", x => x.CommentSuccessCount));
            AddSortableColumn(builder, 7, "评论失败", "90px", "90px", x => x.CommentFailureCount, CountCell("text-error", x => x.CommentFailureCount));
        }

        if (Flow.PlatformSupports.IsOperationSupport(MatrixOperationType.Follow))
        {
            AddSortableColumn(builder, 8, "关注", "90px", "90px", x => x.FollowCount, CountCell("text-text", x => x.FollowCount));
        }

        if (Flow.PlatformSupports.IsOperationSupport(MatrixOperationType.Like))
        {
            AddSortableColumn(builder, 9, "点赞", "90px", "90px", x => x.LikeCount, CountCell("text-text", x => x.LikeCount));
        }

        // Shows CollectCount, which ToViewModel fills from the Story bucket: the sum of all
        // data-collect operations, not only one type.
        AddSortableColumn(builder, 10, "采集", "90px", "90px", x => x.CollectCount, CountCell("text-text", x => x.CollectCount));
    }

    /// <summary>
    /// OpenRegion gives each call its own sequence space, so the inner numbers 0 to 7 never collide
    /// across columns; the outer sequence must stay unique per column in BuildColumns. The initial
    /// sort is ascending by the given expression.
    /// </summary>
    private static void AddSortableColumn<TValue>(RenderTreeBuilder builder, int sequence, string title, string width, string minWidth,
        Expression<Func<AccountStatsViewModel, TValue>> sortBy, RenderFragment<AccountStatsViewModel> childContent)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TemplateColumn<AccountStatsViewModel>>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Align", DataGridCellAlignment.Center);
        builder.AddComponentParameter(3, "Width", width);
        builder.AddComponentParameter(4, "MinWidth", minWidth);
        builder.AddComponentParameter(5, "Sortable", (bool?)true);
        builder.AddComponentParameter(6, "SortBy", GridSort<AccountStatsViewModel>.ByAscending(sortBy));
        builder.AddComponentParameter(7, "ChildContent", childContent);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Returns a template that writes the selected count as plain text inside a span styled with
    /// the given class, used by the numeric columns.
    /// </summary>
    private static RenderFragment<AccountStatsViewModel> CountCell(string cssClass, Func<AccountStatsViewModel, long> value) => context => cell =>
    {
        cell.OpenElement(0, "span");
        cell.AddAttribute(1, "class", cssClass);
        cell.AddContent(2, value(context));
        cell.CloseElement();
    };

    /// <summary>
    /// One grid row per account; counts come from the summed usage buckets and the Limit flags from
    /// the account's quota.
    /// </summary>
    private class AccountStatsViewModel
    {
        public Guid AccountId { get; set; }
        public MatrixAccount Account { get; set; } = null!;
        public long CollectCount { get; set; }
        public long FollowCount { get; set; }
        public long LikeCount { get; set; }
        // 是否到达上限
        public bool CollectLimit { get; set; }
        public bool FollowLimit { get; set; }
        public bool LikeLimit { get; set; }

        public long CommentSuccessCount { get; set; }
        public long CommentFailureCount { get; set; }
        public bool CommentSuccessLimit { get; set; }
        public bool CommentFailureLimit { get; set; }

        public long MessageSuccessCount { get; set; }
        public long MessageFailureCount { get; set; }
        public bool MessageSuccessLimit { get; set; }
        public bool MessageFailureLimit { get; set; }
    }
}
