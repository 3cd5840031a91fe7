// Namespaces the parts import without using anything from them yet.
namespace Norvilio.MatrixFramework.Generating.Models { }
namespace Norvilio.MatrixFramework.Logging.Models { }
namespace Norvilio.MatrixFramework.Imagination { }
namespace Norvilio.MatrixFramework.Media { }
namespace Norvilio.MatrixFramework.Platform { }
namespace Norvilio.MatrixFramework.Flow.Customers { }
namespace Norvilio.MatrixFramework.Flow.Groups { }
namespace Norvilio.MatrixFramework.Omni { }
