// Namespaces the parts import without using anything from them yet.
namespace Norvilio.ObjectStorage.Client.Resources { }
namespace Norvilio.ObjectStorage.Resources.Dtos { }
