// Stand-in for the game's server: the answer shapes every endpoint uses.
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Http
    {
        public static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

        public static IResult Error(int status, string message) =>
            Results.Text(new JsonObject { ["error"] = new JsonObject { ["code"] = status, ["message"] = message } }.ToJsonString(),
                "application/json", statusCode: status);

        // The request body as a JSON object, or null when it is not one.
        public static async Task<JsonObject> ReadJson(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            try
            {
                return JsonNode.Parse(text) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }
}
