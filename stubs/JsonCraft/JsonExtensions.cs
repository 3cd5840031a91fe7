// Stands in for JsonCraft.JsonPath's JsonExtensions (a JSON path library that is not served here):
// SelectElements evaluates the path with JsonPath.Net (RFC 9535) and hands back the matches as JsonElements.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace JsonCraft.JsonPath;

public static class JsonExtensions
{
    /// <summary>
    /// The values the path selects from the element, in document order.
    /// </summary>
    public static IEnumerable<JsonElement> SelectElements(this JsonElement element, string path)
    {
        var result = Json.Path.JsonPath.Parse(path).Evaluate(JsonNode.Parse(element.GetRawText()));
        return result.Matches!.Select(match => JsonSerializer.SerializeToElement(match.Value));
    }
}
