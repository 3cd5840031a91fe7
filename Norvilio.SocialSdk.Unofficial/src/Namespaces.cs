// Namespaces the part imports without using anything from them yet.
namespace Norvilio.SocialSdk.Models { }
namespace Norvilio.SocialSdk.Unofficial.Models { }
