// Namespaces the parts import without using anything from them yet.
namespace Norvilio.SocialSdk.Web.Dy.Protocol { }
namespace Norvilio.SocialSdk.Resources { }
