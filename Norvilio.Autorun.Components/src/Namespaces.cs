// Namespaces of the flow views that are not in the build yet (a flow's run, data and stats), which the
// flow detail view imports.
namespace Norvilio.Autorun.Components.Flow.CustomTask { }
namespace Norvilio.Autorun.Components.Flow.DataView { }
namespace Norvilio.Autorun.Components.Flow.Home { }
namespace Norvilio.Autorun.Components.Flow.StatView { }
namespace Norvilio.Autorun.Components.Flow.Components { }
