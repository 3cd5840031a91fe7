namespace Norvilio.SocialSdk.Automation;

public interface ISocialSimulatorFactory
{
    ISocialSimulator Create(SocialPlatformId platformId, ISimulationContext context);
}

/// <summary>
/// Creates the simulator of a platform. Only the virtual platform has one so far.
/// </summary>
internal sealed class SocialSimulatorFactory : ISocialSimulatorFactory
{
    public ISocialSimulator Create(SocialPlatformId platformId, ISimulationContext context) => platformId switch
    {
        SocialPlatformId.Virtual => new VirtualSocialSimulator(context),
        _ => throw new NotSupportedException($"{platformId} 暂不支持浏览器自动化"),
    };
}
