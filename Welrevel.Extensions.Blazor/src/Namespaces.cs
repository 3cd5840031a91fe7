// Namespaces the parts import without using anything from them.
namespace Welrevel.Core { }
namespace Welrevel.Utils.Csv { }
namespace Welrevel.Utils.Extensions { }
namespace Welrevel.Extensions.Blazor.Frameworks.Core { }
namespace Welrevel.Extensions.DependencyInjection { }
namespace Welrevel.Extensions.Diagnostics { }
namespace Welrevel.Extensions.JavaScript { }
namespace Welrevel.Extensions.Locking { }
namespace Welrevel.Extensions.Math { }
namespace Welrevel.Extensions.Primitives { }
