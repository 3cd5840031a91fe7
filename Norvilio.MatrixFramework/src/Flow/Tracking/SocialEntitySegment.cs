using Norvilio.SocialSdk;
using Norvilio.Tracer;

namespace Norvilio.MatrixFramework.Flow.Tracking;

/// <summary>
/// A user or group named in a trace line; the console shows its avatar and links its profile.
/// </summary>
public sealed record SocialEntitySegment(ISocialTarget Entity, SocialPlatformId PlatformId) : TraceSegment;
