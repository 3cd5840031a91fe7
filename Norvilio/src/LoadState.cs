/*
 * Three-stage loading lifecycle stored in a single byte: not started, in progress, finished.
 */
namespace Norvilio;

public enum LoadState : byte
{
    Initial,
    Loading,
    Loaded,
}
