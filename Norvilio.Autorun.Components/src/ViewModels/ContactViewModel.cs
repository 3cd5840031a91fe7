using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Unofficial;
using System;
using System.Linq.Expressions;

namespace Norvilio.Autorun.Components.ViewModels
{
    /// <summary>
    /// One row per event log joined with the contact it reached, so log fields and contact profile
    /// fields sit side by side.
    /// </summary>
    internal class ContactViewModel : SocialTarget
    {

        #region Selectors
        /// <summary>
        /// Kept as an expression tree so Entity Framework Core can translate the projection into
        /// the query's select instead of loading whole entities.
        /// </summary>
        public static readonly Expression<Func<AutoflowEventLog, SocialContactEntity, ContactViewModel>> BusinessSelectorExpression =
        (l, x) => new ContactViewModel()
        {
            OperationType = l.OperationType,
            SearchTeam = l.Keyword,
            SourceId = (long)l.SourceId.Value,
            Id = x.Id,
            Name = x.Name,
            Username = x.Username,
            AvatarUrl = x.AvatarUrl,
            Bio = x.Bio,
            CreatedAt = l.CreatedAt,
            UpdatedAt = x.UpdatedAt,
            Category = x.Category,
            FollowerCount = x.FollowerCount,
            FollowingCount = x.FollowingCount,
            FriendCount = x.FriendCount,
            PostCount = x.PostCount,
            IsBusiness = x.IsBusiness,
            IsPrivate = x.IsPrivate,
            IsSeller = x.IsSeller,
            IsVerified = x.IsVerified,
            Region = x.Region,
            Language = x.Language,
            Address = x.Address,
            Email = x.Email,
            Phone = x.Phone,
            Birthday = x.Birthday,
            Gender = x.Gender,
            LastActiveAt = x.LastActiveAt
        };
        /// <summary>
        /// Field for field the same as BusinessSelectorExpression, so a change made to one is not
        /// picked up by the other.
        /// </summary>
        public static readonly Expression<Func<AutoflowEventLog, SocialContactEntity, ContactViewModel>> ConsumerSelectorExpression =
        (l, x) => new ContactViewModel()
        {
            OperationType = l.OperationType,
            SearchTeam = l.Keyword,
            SourceId = (long)l.SourceId.Value,
            Id = x.Id,
            Name = x.Name,
            Username = x.Username,
            AvatarUrl = x.AvatarUrl,
            Bio = x.Bio,
            CreatedAt = l.CreatedAt,
            UpdatedAt = x.UpdatedAt,
            Category = x.Category,
            FollowerCount = x.FollowerCount,
            FollowingCount = x.FollowingCount,
            FriendCount = x.FriendCount,
            PostCount = x.PostCount,
            IsBusiness = x.IsBusiness,
            IsPrivate = x.IsPrivate,
            IsSeller = x.IsSeller,
            IsVerified = x.IsVerified,
            Region = x.Region,
            Language = x.Language,
            Address = x.Address,
            Email = x.Email,
            Phone = x.Phone,
            Birthday = x.Birthday,
            Gender = x.Gender,
            LastActiveAt = x.LastActiveAt
        };
        #endregion
        /// <summary>
        /// Filled from the log's Keyword.
        /// </summary>
        public string? SearchTeam { get; set; }

        public long? SourceId { get; set; }
        /// <summary>
        /// Neither selector sets Source; only SourceId is projected.
        /// </summary>
        public SocialTarget? Source { get; set; }

        /// <summary>
        /// Of this group, only OperationType is filled by the selectors; the rest keep null or
        /// their enum default.
        /// </summary>
        public MatrixOperationType OperationType { get; set; }
        public string? MessageText { get; set; }
        public Guid? AccountId { get; set; }
        public long? PublishAt { get; set; }
        public bool? Success { get; set; }
        public FilterStatus FilterStatus { get; set; }
        public TouchErrorCode TouchErrorCode { get; set; }

        public string? Bio { get; set; }
        public string? Category { get; set; }
        public bool? IsPrivate { get; set; }
        public bool? IsVerified { get; set; }
        public bool? IsBusiness { get; set; }
        public bool? IsSeller { get; set; }
        public int? PostCount { get; set; }
        public int? FollowerCount { get; set; }
        public int? FollowingCount { get; set; }
        public int? FriendCount { get; set; }

        public DateOnly? Birthday { get; set; }
        public Gender? Gender { get; set; }
        public long? LastActiveAt { get; set; }
        public string? Language { get; set; }
        public string? Region { get; set; }
        public string? Address { get; set; }
        public string? Phone { get; set; }
        public string? Email { get; set; }
        /// <summary>
        /// Not set by either selector.
        /// </summary>
        public bool? CanMessage { get; set; }

        /// <summary>
        /// Taken from the log, so it marks when the event happened, while UpdatedAt comes from the
        /// contact.
        /// </summary>
        public long CreatedAt { get; set; }
        public long UpdatedAt { get; set; }
    }
}
