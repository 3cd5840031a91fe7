// Stand-in for the maker's asset service: avatars and brand logos are drawn here as PNG images.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text;

namespace StandIn.Server;

public sealed class Images
{
    const int Size = 128;
    readonly ConcurrentDictionary<Guid, byte[]> _avatars = new();

    /// <summary>Draws a new avatar (a head and shoulders; colours by tag and chance) and keeps it under a new id.</summary>
    public Guid RandomAvatar(IReadOnlyList<string> tags)
    {
        var random = Random.Shared;
        var tag = tags.Count > 0 ? tags[random.Next(tags.Count)] : "";
        (byte, byte, byte) background = tag switch
        {
            "woman" or "gril" => (240, 190, 210),
            "man" or "boy" => (170, 200, 240),
            "child" or "teenage" => (250, 225, 150),
            _ => ((byte)random.Next(120, 250), (byte)random.Next(120, 250), (byte)random.Next(120, 250)),
        };
        var skin = tag == "asian" ? ((byte)240, (byte)205, (byte)170) : ((byte)random.Next(150, 250), (byte)random.Next(110, 200), (byte)random.Next(80, 160));
        var cloth = ((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
        var headRadius = tag is "child" or "boy" or "gril" ? 30 : 26;
        var png = Draw((x, y) =>
        {
            if (Square(x - 64) + Square(y - 54) <= headRadius * headRadius)
                return skin;
            if (y > 92 && Square(x - 64) / 2500.0 + Square(y - 140) / 2500.0 <= 1)
                return cloth;
            return background;
        });
        var id = Guid.NewGuid();
        _avatars[id] = png;
        return id;
    }

    public byte[]? GetAvatar(Guid id) => _avatars.GetValueOrDefault(id);

    /// <summary>A ring in a colour taken from the brand id.</summary>
    public byte[] Logo(Guid brandId)
    {
        var bytes = brandId.ToByteArray();
        var color = brandId == Guid.Empty ? ((byte)15, (byte)108, (byte)189) : (bytes[0], bytes[1], bytes[2]);
        return Draw((x, y) =>
        {
            var d = Square(x - 64) + Square(y - 64);
            return d <= 60 * 60 && d >= 36 * 36 ? color : ((byte)255, (byte)255, (byte)255);
        });
    }

    static int Square(int v) => v * v;

    static byte[] Draw(Func<int, int, (byte R, byte G, byte B)> pixel)
    {
        var raw = new byte[Size * (Size * 3 + 1)];
        for (var y = 0; y < Size; y++)
            for (var x = 0; x < Size; x++)
            {
                var (r, g, b) = pixel(x, y);
                var i = y * (Size * 3 + 1) + 1 + x * 3;
                raw[i] = r; raw[i + 1] = g; raw[i + 2] = b;
            }
        using var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, Size);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Size);
        header[8] = 8; header[9] = 2;
        Chunk(png, "IHDR", header);
        using (var data = new MemoryStream())
        {
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
                z.Write(raw);
            Chunk(png, "IDAT", data.ToArray());
        }
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    static void Chunk(Stream stream, string type, byte[] data)
    {
        Span<byte> number = stackalloc byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        stream.Write(number);
        var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        stream.Write(body);
        BinaryPrimitives.WriteUInt32BigEndian(number, Crc(body));
        stream.Write(number);
    }

    static uint Crc(byte[] bytes)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in bytes)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }
}
