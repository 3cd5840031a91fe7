// Namespaces the part imports without using anything from them.
namespace Norvilio.OneSite.Sections { }
namespace Norvilio.ObjectStorage.Locales { }
namespace Norvilio.ObjectStorage.Types { }
