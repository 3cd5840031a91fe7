/*
 * Runs a JSONPath query over a mutable JSON node by serializing it to a read-only element, then
 * turning each match into a new node.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using JsonCraft.JsonPath;

namespace Norvilio.SocialSdk.Unofficial;

static class JsonPathExtensions
{
    public static IEnumerable<JsonNode> Select(this JsonNode node, string path)
    {
        var element = JsonSerializer.SerializeToElement(node);
        foreach (var item in JsonExtensions.SelectElements(element, path))
        {
            yield return JsonSerializer.SerializeToNode(item)!;
        }
    }
}
