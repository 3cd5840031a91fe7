using Norvilio.MatrixFramework.Business;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// An autoflow: one business run on one platform (kept in the flow database).
/// </summary>
public class Autoflow
{
    public long Id { get; set; }

    public SocialPlatformId PlatformId { get; set; }

    public long BusinessScopeId { get; set; }

    public long CreatedAt { get; set; }

    public SocialPlatform Platform => SocialPlatform.GetPlatform(PlatformId);

    public BusinessScope BusinessScope { get; set; } = null!;
}
