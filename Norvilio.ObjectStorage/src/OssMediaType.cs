/*
 * Byte-backed media kinds numbered from zero: image, video, audio.
 */
namespace Norvilio.ObjectStorage;

public enum OssMediaType : byte
{
    Image = 0,
    Video = 1,
    Audio = 2
}
