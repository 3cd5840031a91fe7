// Namespaces the parts import without using anything from them yet.
namespace Lantern.AsService { }
namespace Lantern.Commands { }
namespace Lantern.Components { }
namespace Lantern.Components.Shared { }
namespace Lantern.DependencyInjection { }
namespace Lantern.Extensions { }
namespace Lantern.FluentUI { }
namespace Lantern.Update { }
