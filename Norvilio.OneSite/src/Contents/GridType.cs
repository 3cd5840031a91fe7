/*
 * Three grid layouts as byte values: Grid, Gallery and Masonry.
 */
namespace Norvilio.OneSite.Contents;

public enum GridType : byte
{
    Grid,
    Gallery,
    Masonry,
}
