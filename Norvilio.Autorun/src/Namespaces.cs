// Namespaces the parts import without using anything from them yet.
namespace Norvilio.Autorun.Identity { }
namespace Norvilio.Autorun.Matrix.Accounts { }
namespace Norvilio.Autorun.Matrix.Generation.Topics { }
