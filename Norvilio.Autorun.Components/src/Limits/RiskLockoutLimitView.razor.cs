/*
 * Edits a platform's risk lockout durations through a copy held as whole numbers. OnInitialized
 * converts the parameter's TimeSpans into that copy, and each edit goes through Update, which
 * converts the copy back and saves it, so OnInitialized must run before any Update.
 */
using System;
using Norvilio.MatrixFramework.Pool;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Limits
{
    public partial class RiskLockoutLimitView : ComponentBase
    {
        /// <summary>
        /// Holds the editable state between edits. It is built only in OnInitialized, so a later
        /// change to Settings.LockoutSettings does not show up here.
        /// </summary>
        private RiskLockoutViewModel LockoutSettings;

        [Parameter]
        public RiskLimitSettings Settings { get; set; }

        protected override void OnInitialized()
        {
            // Settings must already be set by this point; a null Settings throws here.
            LockoutSettings = RiskLockoutViewModel.From(Settings.LockoutSettings);
        }

        /// <summary>
        /// Applies one change to the form and saves it as the platform's lockout durations.
        /// </summary>
        private Task Update(Action<RiskLockoutViewModel> update)
        {
            update(LockoutSettings);
            // The whole set of durations is saved on every call, not only the field that changed,
            // and the returned Task is the save itself.
            return Settings.SetLockoutSettingsAsync(LockoutSettings.To());
        }

        [Inject]
        IStringLocalizer Localizer { get; set; }



        /// <summary>
        /// Keeps each duration as a plain int in one fixed unit. The two error durations are in
        /// seconds, TouchDailyLimit and OperationRestricted are in hours, and the rest are in
        /// minutes.
        /// </summary>
        class RiskLockoutViewModel
        {
            public int NetworkErrorSeconds { get; set; }
            public int PlatformServerErrorSeconds { get; set; }
            public int IpRateLimitMinutes { get; set; }
            public int RiskSuspectedMinutes { get; set; }
            public int AccountSessionExpiredMinutes { get; set; }
            public int AccountCookieInvalidMinutes { get; set; }
            public int CollectRateLimitMinutes { get; set; }
            public int TouchRateLimitMinutes { get; set; }
            public int TouchDailyLimitHours { get; set; }
            public int OperationRestrictedHours { get; set; }
            public int TouchViolatedMinutes { get; set; }

            /// <summary>
            /// Each count is read in the unit its name carries; for example, TouchDailyLimitHours =
            /// 2 becomes a two-hour TimeSpan.
            /// </summary>
            public RiskLockoutSettings To()
            {
                return new RiskLockoutSettings()
                {
                    NetworkError = TimeSpan.FromSeconds(NetworkErrorSeconds),
                    PlatformServerError = TimeSpan.FromSeconds(PlatformServerErrorSeconds),
                    IpRateLimit = TimeSpan.FromMinutes(IpRateLimitMinutes),
                    RiskSuspected = TimeSpan.FromMinutes(RiskSuspectedMinutes),
                    CollectRateLimit = TimeSpan.FromMinutes(CollectRateLimitMinutes),
                    TouchRateLimit = TimeSpan.FromMinutes(TouchRateLimitMinutes),
                    TouchViolated = TimeSpan.FromMinutes(TouchViolatedMinutes),
                    AccountSessionExpired = TimeSpan.FromMinutes(AccountSessionExpiredMinutes),
                    AccountCookieInvalid = TimeSpan.FromMinutes(AccountCookieInvalidMinutes),
                    TouchDailyLimit = TimeSpan.FromHours(TouchDailyLimitHours),
                    OperationRestricted = TimeSpan.FromHours(OperationRestrictedHours)
                };
            }

            /// <summary>
            /// The (int) casts drop any fraction. A 90-second IpRateLimit reads as 1 minute and is
            /// saved back by To as 60 seconds.
            /// </summary>
            public static RiskLockoutViewModel From(RiskLockoutSettings settings)
            {
                return new RiskLockoutViewModel()
                {
                    NetworkErrorSeconds = (int)settings.NetworkError.TotalSeconds,
                    PlatformServerErrorSeconds = (int)settings.PlatformServerError.TotalSeconds,
                    IpRateLimitMinutes = (int)settings.IpRateLimit.TotalMinutes,
                    RiskSuspectedMinutes = (int)settings.RiskSuspected.TotalMinutes,
                    CollectRateLimitMinutes = (int)settings.CollectRateLimit.TotalMinutes,
                    TouchRateLimitMinutes = (int)settings.TouchRateLimit.TotalMinutes,
                    TouchViolatedMinutes = (int)settings.TouchViolated.TotalMinutes,
                    AccountSessionExpiredMinutes = (int)settings.AccountSessionExpired.TotalMinutes,
                    AccountCookieInvalidMinutes = (int)settings.AccountCookieInvalid.TotalMinutes,
                    TouchDailyLimitHours = (int)settings.TouchDailyLimit.TotalHours,
                    OperationRestrictedHours = (int)settings.OperationRestricted.TotalHours
                };
            }
        }
    }
}
