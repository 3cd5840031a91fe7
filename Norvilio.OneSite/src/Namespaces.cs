// Namespaces the parts import without using anything from them yet.
namespace Norvilio.OneSite.Client { }
namespace Norvilio.OneSite.Intl { }
namespace Norvilio.OneSite.Designer { }
namespace Norvilio.OneSite.Extensions { }
namespace Norvilio.ObjectStorage.Errors { }
namespace Norvilio.ObjectStorage.Templates { }
