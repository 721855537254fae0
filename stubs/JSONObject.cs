// Stand-in for the JSONObject parser plug-in, written from this project's caller
// (LocalDB.initExtraDataServerResult), on System.Text.Json.
using System.Text.Json;

public class JSONObject
{
    readonly JsonElement element;

    public JSONObject(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
            element = doc.RootElement.Clone();
    }

    JSONObject(JsonElement element)
    {
        this.element = element;
    }

    // The member named key, or null when absent.
    public JSONObject this[string key]
    {
        get
        {
            JsonElement value;
            return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) ? new JSONObject(value) : null;
        }
    }

    public float n
    {
        get { return element.ValueKind == JsonValueKind.Number ? element.GetSingle() : 0f; }
    }

    public string str
    {
        get { return element.ValueKind == JsonValueKind.String ? element.GetString() : null; }
    }
}
