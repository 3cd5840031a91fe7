using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework;

/// <summary>
/// The account list's side filter; MatrixState keeps the last one across visits.
/// </summary>
public class AccountFilterCondition
{
    public bool Running { get; set; }

    public SocialPlatformId? PlatformId { get; set; }

    public SocialLoginStatus? LoginStatus { get; set; }

    public MatrixAccountWeightLevel? WeightLevel { get; set; }

    public MatrixTag? Tag { get; set; }
}
