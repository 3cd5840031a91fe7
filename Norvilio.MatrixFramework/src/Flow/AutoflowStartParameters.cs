namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// What a flow run does: its nodes, their sources and types (kept as JSON in scheduled flows). A
/// node is active when something feeds it: an upstream "next step" of an active node, the
/// pending or imported backlog, or repeated intercepts; search, intercept and touch also need a
/// type.
/// </summary>
public class AutoflowStartParameters
{
    public bool SupportSearchUser { get; set; }
    public bool SupportSearchPage { get; set; }
    public bool SupportSearchPost { get; set; }
    public bool SupportSearchTag { get; set; }
    public bool SupportSearchGroup { get; set; }
    public bool SupportInterceptFollower { get; set; }
    public bool SupportInterceptFollowing { get; set; }
    public bool SupportInterceptFriend { get; set; }
    public bool SupportInterceptSuggestedUser { get; set; }
    public bool SupportInterceptPostLiker { get; set; }
    public bool SupportInterceptPostComment { get; set; }
    public bool SupportTouchDirectMessage { get; set; }
    public bool SupportTouchPostComment { get; set; }
    public bool SupportTouchFollow { get; set; }
    public bool SupportTouchPostLike { get; set; }

    public ContactSearchNode ContactSearch { get; set; } = new();
    public BusinessFilterNode BusinessFilter { get; set; } = new();
    public InterceptNode BusinessIntercept { get; set; } = new();
    public ConsumerFilterNode ConsumerFilter { get; set; } = new();
    public ContactTouchNode ContactTouch { get; set; } = new();
    public GroupSearchNode GroupSearch { get; set; } = new();
    public GroupFilterNode GroupFilter { get; set; } = new();
    public InterceptNode GroupIntercept { get; set; } = new();

    public bool IsContactSearchActive => ContactSearch.Types != ContactSearchType.None;

    public bool IsGroupSearchActive => SupportSearchGroup && GroupSearch.Types != GroupSearchType.None;

    public bool IsBusinessFilterActive
        => (ContactSearch.AfterDoFilter && IsContactSearchActive) || BusinessFilter.IncludePending || BusinessFilter.IncludeImport;

    public bool IsGroupFilterActive
        => SupportSearchGroup && ((GroupSearch.AfterDoFilter && IsGroupSearchActive) || GroupFilter.IncludePending || GroupFilter.IncludeImport);

    public bool IsBusinessInterceptActive
        => BusinessIntercept.Types != ContactInterceptType.None
           && ((BusinessFilter.AfterDoIntercept && IsBusinessFilterActive) || BusinessIntercept.IncludePending || BusinessIntercept.AllowRepeatIntercept);

    public bool IsGroupInterceptActive
        => SupportSearchGroup && ((GroupFilter.AfterDoIntercept && IsGroupFilterActive) || GroupIntercept.IncludePending || GroupIntercept.AllowRepeatIntercept);

    public bool IsConsumerFilterActive
        => (BusinessIntercept.AfterDoFilter && IsBusinessInterceptActive) || (GroupIntercept.AfterDoFilter && IsGroupInterceptActive)
           || ConsumerFilter.IncludePending || ConsumerFilter.IncludeImport;

    public bool IsContactTouchActive
        => ContactTouch.Types != TouchType.None
           && ((ConsumerFilter.AfterDoTouch && IsConsumerFilterActive) || (BusinessFilter.AfterDoTouch && IsBusinessFilterActive)
               || ContactTouch.IncludePending || ContactTouch.IncludeImport);

    /// <summary>
    /// The parameters with every type the platform supports, as a new run starts.
    /// </summary>
    public static AutoflowStartParameters Create(MatrixPlatformApiSupports supports)
    {
        bool Has(MatrixOperationType x) => supports.IsOperationSupport(x);
        var parameters = new AutoflowStartParameters
        {
            SupportSearchUser = Has(MatrixOperationType.UserSearch),
            SupportSearchPage = Has(MatrixOperationType.PageSearch),
            SupportSearchPost = Has(MatrixOperationType.PostSearch),
            SupportSearchTag = Has(MatrixOperationType.TagSearch),
            SupportSearchGroup = supports.SupportGroup,
            SupportInterceptFollower = Has(MatrixOperationType.InterceptFollowerOperation),
            SupportInterceptFollowing = Has(MatrixOperationType.InterceptFollowingOperation),
            SupportInterceptFriend = Has(MatrixOperationType.InterceptFriendOperation),
            SupportInterceptPostLiker = Has(MatrixOperationType.InterceptPostLikeOperation),
            SupportInterceptPostComment = Has(MatrixOperationType.InterceptPostCommentOperation),
            SupportTouchDirectMessage = Has(MatrixOperationType.PersonalLetter),
            SupportTouchPostComment = Has(MatrixOperationType.Comment),
            SupportTouchFollow = Has(MatrixOperationType.Follow),
            SupportTouchPostLike = Has(MatrixOperationType.Like),
        };
        parameters.SetAllOptions();
        return parameters;
    }

    /// <summary>
    /// Every supported type, every next step and the pending backlog.
    /// </summary>
    public void SetAllOptions()
    {
        SetOptions(true, true, true, true, true, true, true, true);
        foreach (var (support, type) in new[] { (SupportSearchUser, ContactSearchType.User), (SupportSearchPage, ContactSearchType.Page), (SupportSearchPost, ContactSearchType.Post), (SupportSearchTag, ContactSearchType.Tag) })
            ContactSearch.SetSearchType(type, support);
        foreach (var (support, type) in new[] { (SupportInterceptFollower, ContactInterceptType.Follower), (SupportInterceptFollowing, ContactInterceptType.Following), (SupportInterceptFriend, ContactInterceptType.Friend), (SupportInterceptSuggestedUser, ContactInterceptType.SuggestedUser), (SupportInterceptPostLiker, ContactInterceptType.PostLiker), (SupportInterceptPostComment, ContactInterceptType.PostComment) })
            BusinessIntercept.SetInterceptType(type, support);
        foreach (var (support, type) in new[] { (SupportTouchDirectMessage, TouchType.DirectMessage), (SupportTouchPostComment, TouchType.PostComment), (SupportTouchFollow, TouchType.Follow), (SupportTouchPostLike, TouchType.PostLike) })
            ContactTouch.SetType(type, support);
        GroupSearch.SetSearchType(GroupSearchType.Keyword, SupportSearchGroup);
    }

    /// <summary>
    /// Sets the next steps of the nodes in the order of the graph: search → filter, filter →
    /// intercept, filter → touch, intercept → filter, consumer filter → touch, group search →
    /// filter, group filter → intercept, group intercept → filter. Clearing them all also clears
    /// the backlog, repeat and import sources.
    /// </summary>
    public void SetOptions(bool searchFilter, bool filterIntercept, bool filterTouch, bool interceptFilter,
        bool consumerTouch, bool groupSearchFilter, bool groupFilterIntercept, bool groupInterceptFilter)
    {
        ContactSearch.AfterDoFilter = searchFilter;
        BusinessFilter.AfterDoIntercept = filterIntercept;
        BusinessFilter.AfterDoTouch = filterTouch;
        BusinessIntercept.AfterDoFilter = interceptFilter;
        ConsumerFilter.AfterDoTouch = consumerTouch;
        GroupSearch.AfterDoFilter = groupSearchFilter;
        GroupFilter.AfterDoIntercept = groupFilterIntercept;
        GroupIntercept.AfterDoFilter = groupInterceptFilter;
        if (!(searchFilter || filterIntercept || filterTouch || interceptFilter || consumerTouch || groupSearchFilter || groupFilterIntercept || groupInterceptFilter))
        {
            ContactSearch.Types = ContactSearchType.None;
            GroupSearch.Types = GroupSearchType.None;
            BusinessFilter.IncludePending = BusinessFilter.IncludeImport = false;
            ConsumerFilter.IncludePending = ConsumerFilter.IncludeImport = false;
            GroupFilter.IncludePending = GroupFilter.IncludeImport = false;
            BusinessIntercept.IncludePending = BusinessIntercept.AllowRepeatIntercept = false;
            GroupIntercept.IncludePending = GroupIntercept.AllowRepeatIntercept = false;
            ContactTouch.IncludePending = ContactTouch.IncludeImport = false;
        }
    }

    public AutoflowNodeKind GetNodeKinds()
    {
        var kinds = AutoflowNodeKind.None;
        if (IsContactSearchActive) kinds |= AutoflowNodeKind.ContactSearch;
        if (IsBusinessFilterActive) kinds |= AutoflowNodeKind.BusinessFilter;
        if (IsBusinessInterceptActive) kinds |= AutoflowNodeKind.BusinessIntercept;
        if (IsConsumerFilterActive) kinds |= AutoflowNodeKind.ConsumerFilter;
        if (IsContactTouchActive) kinds |= AutoflowNodeKind.Touch;
        if (IsGroupSearchActive) kinds |= AutoflowNodeKind.GroupSearch;
        if (IsGroupFilterActive) kinds |= AutoflowNodeKind.GroupFilter;
        if (IsGroupInterceptActive) kinds |= AutoflowNodeKind.GroupIntercept;
        return kinds;
    }

    public class ContactSearchNode
    {
        public ContactSearchType Types { get; set; }
        public bool AfterDoFilter { get; set; }
        public bool HasSearchType(ContactSearchType type) => Types.HasFlag(type);
        public void SetSearchType(ContactSearchType type, bool value = true) => Types = value ? Types | type : Types & ~type;
    }

    public class GroupSearchNode
    {
        public GroupSearchType Types { get; set; }
        public bool AfterDoFilter { get; set; }
        public bool HasSearchType(GroupSearchType type) => Types.HasFlag(type);
        public void SetSearchType(GroupSearchType type, bool value = true) => Types = value ? Types | type : Types & ~type;
    }

    public class BusinessFilterNode
    {
        public bool IncludePending { get; set; }
        public bool IncludeImport { get; set; }
        public bool AfterDoIntercept { get; set; }
        public bool AfterDoTouch { get; set; }
    }

    public class GroupFilterNode
    {
        public bool IncludePending { get; set; }
        public bool IncludeImport { get; set; }
        public bool AfterDoIntercept { get; set; }
    }

    public class ConsumerFilterNode
    {
        public bool IncludePending { get; set; }
        public bool IncludeImport { get; set; }
        public bool AfterDoTouch { get; set; }
    }

    public class InterceptNode
    {
        public ContactInterceptType Types { get; set; }
        public bool IncludePending { get; set; }
        public bool AllowRepeatIntercept { get; set; }
        public bool AfterDoFilter { get; set; }
        public bool HasInterceptType(ContactInterceptType type) => Types.HasFlag(type);
        public void SetInterceptType(ContactInterceptType type, bool value = true) => Types = value ? Types | type : Types & ~type;
    }

    public class ContactTouchNode
    {
        public TouchType Types { get; set; }
        public bool IncludePending { get; set; }
        public bool IncludeImport { get; set; }
        public bool HasType(TouchType type) => Types.HasFlag(type);
        public void SetType(TouchType type, bool value = true) => Types = value ? Types | type : Types & ~type;
    }
}
