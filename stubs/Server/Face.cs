// Stand-in for the face recognition server (FaceRecognitionAddress, .../api/v3/): POST recognize/face with a base64
// image answers the face's gender and age. No model runs here: it reads the drawn avatars (SVG) the virtual platform
// makes, where the hair's shape tells the gender (long hair: female) and its greyness the age; any other image has
// no face it can read, so the answer is empty.
using System.Text;
using System.Text.RegularExpressions;

namespace StandIn.Server;

public record FaceRequest(string? Image);

public record FaceResult(int? Gender, int? Age);

public static partial class FaceEndpoints
{
    public static void MapFace(this WebApplication app)
        => app.MapPost("/api/v3/recognize/face", (FaceRequest request) => Recognize(request.Image));

    public static FaceResult Recognize(string? image)
    {
        string svg;
        try { svg = Encoding.UTF8.GetString(Convert.FromBase64String(image ?? "")); }
        catch (FormatException) { return new(null, null); }
        var hair = HairPattern().Match(svg);
        if (!hair.Success)
            return new(null, null);
        // Gender numbers as the app's Gender enum: 1 male, 2 female.
        var gender = int.Parse(hair.Groups["h"].Value) >= 30 ? 2 : 1;
        var lightness = int.Parse(hair.Groups["l"].Value);
        return new(gender, 16 + (lightness - 12) * 50 / 80);
    }

    [GeneratedRegex(@"class='hair'[^>]*height='(?<h>\d+)'[^>]*fill='hsl\(\d+,\d+%,(?<l>\d+)%\)'")]
    private static partial Regex HairPattern();
}
