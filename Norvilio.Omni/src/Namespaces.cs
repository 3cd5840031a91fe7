// Namespaces the parts import without using anything from them yet.
namespace Norvilio.Omni.Generated { }
namespace Norvilio.Omni.Generated.Models { }
