namespace Norvilio.MatrixFramework;

/// <summary>
/// What an account does on a platform. Stored by number in usage and risk rows, so the numbers
/// stay fixed. Where the files use several names for one operation, the first is the canonical
/// name and the others point at it.
/// </summary>
public enum MatrixOperationType
{
    None = 0,
    Global = 1,
    Any = Global,
    Test = 2,
    Login = 3,
    PerformingBrowserLogin = 4,
    RefreshingLoginState = 5,
    RefreshingInsights = 6,
    EditingName = 7,
    EditingProfile = 8,
    UpdatingAvatar = 9,

    Collect = 20,
    GetContacts = 21,
    GetPosts = 22,
    GetUserPosts = 23,
    GetUserActivity = 24,

    UserSearch = 30,
    SearchUserOperation = UserSearch,
    SearchPeopleUserContact = UserSearch,
    PostSearch = 31,
    SearchPostOperation = PostSearch,
    SearchPeopleFeedContact = PostSearch,
    PageSearch = 32,
    SearchPageOperation = PageSearch,
    SearchPeopleAriadneContact = PageSearch,
    TagSearch = 33,
    SearchTagOperation = TagSearch,
    SearchPeopleTagContact = TagSearch,
    GroupSearch = 34,
    SearchGroupOperation = GroupSearch,
    SearchPeopleGroupContact = GroupSearch,

    InterceptFollowerOperation = 40,
    InterceptFollowingOperation = 41,
    InterceptFriendOperation = 42,
    InterceptGroupMemberOperation = 43,
    GroupMember = InterceptGroupMemberOperation,
    InterceptPostCommentOperation = 44,
    InterceptPostLikeOperation = 45,

    Follow = 60,
    Like = 61,
    PostLike = Like,
    Comment = 62,
    PostComment = Comment,
    SendComment = Comment,
    Comment_Success = 63,
    Comment_Failure = 64,
    PersonalLetter = 65,
    DirectMessage = PersonalLetter,
    SendMessage = PersonalLetter,
    PersonalLetter_Success = 66,
    PersonalLetter_Failure = 67,

    PublishPost = 80,
}
