// Namespaces the parts import without using anything from them yet.
namespace Norvilio.OneSite.Components.Designer.Tree { }
namespace Norvilio.OneSite.Components.Designer.Services { }
namespace Norvilio.OneSite.Components.Designer.Components { }
namespace Norvilio.OneSite.Components.Designer.Components.Layout { }
