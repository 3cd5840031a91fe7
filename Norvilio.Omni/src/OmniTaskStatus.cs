/*
 * Byte-backed task lifecycle states numbered 0 to 4, with WaitingToRun as the zero default.
 */
namespace Norvilio.Omni;

public enum OmniTaskStatus : byte
{
    WaitingToRun = 0,
    Running = 1,
    RanToComplation = 2,
    Canceled = 3,
    Faulted = 4
}
