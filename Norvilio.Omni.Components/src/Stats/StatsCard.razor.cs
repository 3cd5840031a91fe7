/*
 * Picks the localized display label for one insights metric, once at initialization. Each
 * supported SocialInsights value of the Stats parameter maps to its own localizer key, and any
 * other value leaves Label null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Omni.Components.Stats
{
    public partial class StatsCard : ComponentBase
    {
        [Parameter] public OmniInsightsStats Stats { get; set; }

        [Inject] private IStringLocalizer Localizer { get; set; }

        private string Label;

        protected override void OnInitialized()
        {
            // Stats must be set before initialization. Since this runs only in OnInitialized, a
            // later change to Stats leaves Label unchanged. For example, PostSaves gives the
            // "omni:label.favorites" text.
            Label = Stats.Insights switch
            {
                SocialSdk.SocialInsights.PostViews => Localizer["omni:label.views"],
                SocialSdk.SocialInsights.UserFollowers => Localizer["omni:label.followers"],
                SocialSdk.SocialInsights.PostLikes => Localizer["omni:label.likes"],
                SocialSdk.SocialInsights.PostComments => Localizer["omni:label.comments"],
                SocialSdk.SocialInsights.PostShares => Localizer["omni:label.shares"],
                SocialSdk.SocialInsights.PostSaves => Localizer["omni:label.favorites"],

                _ => null
            };
        }
    }
}
