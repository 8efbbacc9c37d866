// Stand-in for SimpleJSON (the Unity JSON library): a thin read-only wrapper over System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using var doc = JsonDocument.Parse(text);
            return JSONNode.Wrap(doc.RootElement.Clone());
        }
    }

    // A node whose element is null stands for a missing key; it compares equal to null.
    public class JSONNode
    {
        internal readonly JsonElement? E;

        internal JSONNode(JsonElement? e) { E = e; }

        internal static JSONNode Wrap(JsonElement e) =>
            e.ValueKind == JsonValueKind.Array ? new JSONArray(e) : new JSONNode(e);

        public JSONNode this[string key] =>
            E?.ValueKind == JsonValueKind.Object && E.Value.TryGetProperty(key, out var v) ? Wrap(v) : new JSONNode(null);

        public string Value =>
            E == null ? "" : E.Value.ValueKind == JsonValueKind.String ? E.Value.GetString() : E.Value.GetRawText();

        public JSONArray AsArray => this as JSONArray;

        public override string ToString() => E?.GetRawText() ?? "";

        public static implicit operator string(JSONNode n) => n?.Value;

        public static implicit operator JSONNode(KeyValuePair<string, JSONNode> p) => p.Value;

        static bool Missing(JSONNode n) => n is null || n.E == null;

        public static bool operator ==(JSONNode a, JSONNode b) =>
            Missing(a) || Missing(b) ? Missing(a) && Missing(b) : ReferenceEquals(a, b);

        public static bool operator !=(JSONNode a, JSONNode b) => !(a == b);

        public override bool Equals(object o) => o is JSONNode n ? this == n : o == null && Missing(this);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement e) : base(e) { }

        public int Count => E.Value.GetArrayLength();

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (var e in E.Value.EnumerateArray())
                yield return new KeyValuePair<string, JSONNode>("", Wrap(e));
        }
    }
}
