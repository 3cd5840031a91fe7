/*
 * An immutable trace entry paired with flags saying whether it is a child entry and whether it is
 * the last one.
 */
using Norvilio.Tracer;

namespace Norvilio.Autorun.Components.Tracking
{
    internal readonly struct FlatTraceEntry(TraceEntry entry, bool isChild = false, bool isLast = false)
    {
        public TraceEntry Entry => entry;
        public bool IsChild => isChild;
        public bool IsLast => isLast;
    }
}
