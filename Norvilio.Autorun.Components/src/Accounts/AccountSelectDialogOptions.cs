/*
 * Holds the settings a caller fills in before opening an account-selection dialog. These are flags
 * that lock or hide filters, initial filter values, and confirmation options.
 */
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Components.Accounts
{
    public class AccountSelectDialogOptions
    {
        public bool DisablePlatformSelect { get; set; }
        public bool DisableLoginStatusSelect { get; set; }
        public bool HideVirturlSocial {get;set;}

        /// <summary>
        /// Defaults to true, so a caller must set it to false explicitly to turn the requirement
        /// off.
        /// </summary>
        public bool SubscribeRequired {get;set;} = true;
        /// <summary>
        /// The nullable filters below start as null, which leaves that filter without an initial
        /// value.
        /// </summary>
        public SocialPlatformId? PlatformId { get; set; }
        public SocialLoginStatus? LoginStatus { get; set; }
        public MatrixAccountWeightLevel? WeightLevel { get; set; }
        public MatrixTag Tag { get; set; }
        public string SearchText { get; set; }
        public bool DangerOperation { get; set; }
        public string ConfirmLabel { get; set; }
        public bool ShowPlatformSelectAsTab { get; set; }
        public string TwoStepConfirmation {get;set;} = null;
    }
}
