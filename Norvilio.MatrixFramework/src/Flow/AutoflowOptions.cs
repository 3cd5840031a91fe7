namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// A flow's settings, kept with the flow (as JSON in the flow database).
/// </summary>
public class AutoflowOptions
{
    /// <summary>The business contacts (B2C: peers; B2B: customers).</summary>
    public AutoflowContactFilterOptions BusinessFilterOptions { get; set; } = new();

    /// <summary>The consumers reached through peers (B2C).</summary>
    public AutoflowContactFilterOptions ConsumerFilterOptions { get; set; } = new() { AIMatchThreshold = default };

    public AutoflowGroupFilterOptions GroupFilterOptions { get; set; } = new();

    public AutoflowCollectOptions CollectOptions { get; set; } = new();

    public AutoflowConcurrentOptions ConcurrentOptions { get; set; } = new();
}

/// <summary>
/// The conditions a contact must meet to pass a flow's filter.
/// </summary>
public class AutoflowContactFilterOptions
{
    /// <summary>
    /// The manual review band of the AI match score (0-100): a score at or above Max passes, one
    /// below Min fails, one in between waits for review. Empty (or Max 0) passes without AI;
    /// 0-100 sends every contact to review.
    /// </summary>
    public IntegerRange AIMatchThreshold { get; set; } = AutoflowGroupFilterOptions.DefaultReviewThreshold;

    public BooleanCondition IsPrivate { get; set; }
    public BooleanCondition IsVerified { get; set; }
    public BooleanCondition IsBusiness { get; set; }
    public BooleanCondition IsSeller { get; set; }

    public RangeCondition PostCount { get; set; }
    public RangeCondition FollowerCount { get; set; }
    public RangeCondition FollowingCount { get; set; }
    public RangeCondition FriendCount { get; set; }
    public RangeCondition Age { get; set; }
    public GenderCondition Gender { get; set; }

    /// <summary>The contact's country must be one of the business's regions.</summary>
    public FilterMode Region { get; set; }

    /// <summary>
    /// The contact's language must be one of the business's languages; applies only without a
    /// region filter or when no region was found, and never to English.
    /// </summary>
    public FilterMode Language { get; set; }

    /// <summary>Active within the last Value days.</summary>
    public MaxValueCondition LastActive { get; set; }
}

public class AutoflowGroupFilterOptions
{
    /// <summary>The AI bands: 70 and above is a match, below 45 is not.</summary>
    public static readonly IntegerRange DefaultReviewThreshold = new(45, 70);

    public IntegerRange FilterScoreReviewThreshold { get; set; } = DefaultReviewThreshold;

    public RangeCondition MemberCount { get; set; }
}

/// <summary>
/// Days before a target is searched or intercepted again (0: any time).
/// </summary>
public class AutoflowCollectOptions
{
    public int SearchUserIntervalDays { get; set; } = 7;
    public int SearchPageIntervalDays { get; set; } = 7;
    public int SearchGroupIntervalDays { get; set; } = 7;
    public int SearchTagIntervalDays { get; set; } = 7;
    public int SearchPostIntervalDays { get; set; } = 7;

    public int InterceptFollowerIntervalDays { get; set; } = 30;
    public int InterceptFollowingIntervalDays { get; set; } = 30;
    public int InterceptFriendIntervalDays { get; set; } = 30;
    public int InterceptPostIntervalDays { get; set; } = 30;
    public int InterceptGroupMemberIntervalDays { get; set; } = 30;

    /// <summary>Only posts of the last N days are intercepted.</summary>
    public int InterceptPostSinceDays { get; set; } = 30;
}

/// <summary>
/// How many accounts work at once in each node (1-10; API messages 1-50).
/// </summary>
public class AutoflowConcurrentOptions
{
    public int MaxBusinessFilterConcurrent { get; set; } = 1;
    public int MaxConsumerFilterConcurrent { get; set; } = 1;
    public int MaxTouchConcurrent { get; set; } = 1;
    public int MaxMessageConcurrent { get; set; } = 1;
}
