// Stand-in for SimpleJSON: JSON.Parse and the JSONNode API that the generated cfg code calls, over Newtonsoft.Json.Linq.
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public enum JSONNodeType { Array, Object, String, Number, NullValue, Boolean, None }

    public static class JSON
    {
        public static JSONNode Parse(string json) => new JSONNode(JToken.Parse(json));
    }

    public class JSONNode
    {
        private readonly JToken mToken;

        public JSONNode(JToken token) { mToken = token; }

        public JSONNodeType Tag => mToken?.Type switch
        {
            JTokenType.Array => JSONNodeType.Array,
            JTokenType.Object => JSONNodeType.Object,
            JTokenType.String => JSONNodeType.String,
            JTokenType.Integer or JTokenType.Float => JSONNodeType.Number,
            JTokenType.Boolean => JSONNodeType.Boolean,
            JTokenType.Null => JSONNodeType.NullValue,
            _ => JSONNodeType.None,
        };

        public bool IsObject => Tag == JSONNodeType.Object;
        public bool IsArray => Tag == JSONNodeType.Array;
        public bool IsString => Tag == JSONNodeType.String;
        public bool IsNumber => Tag == JSONNodeType.Number;
        public bool IsBoolean => Tag == JSONNodeType.Boolean;

        /// <summary>A missing key or index gives an empty node (Tag None), as SimpleJSON's lazy node does.</summary>
        public JSONNode this[string key] => new JSONNode((mToken as JObject)?[key]);

        public int Count => mToken is JContainer c ? c.Count : 0;
        public JSONNode AsArray => IsArray ? this : null;

        public IEnumerable<JSONNode> Children
        {
            get
            {
                if (mToken is JArray a) foreach (var t in a) yield return new JSONNode(t);
                else if (mToken is JObject o) foreach (var p in o.Properties()) yield return new JSONNode(p.Value);
            }
        }

        public string Value => mToken is JValue v ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) ?? "" : mToken?.ToString() ?? "";
        public int AsInt => (int)AsDouble;
        public float AsFloat => (float)AsDouble;
        public double AsDouble => IsNumber ? (double)mToken : double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        /// <summary>
        /// A string that bool.TryParse rejects gives false here, while SimpleJSON returns true for
        /// any non-empty value.
        /// </summary>
        public bool AsBool => IsBoolean ? (bool)mToken : bool.TryParse(Value, out var b) && b;

        public static implicit operator string(JSONNode n) => n?.Value;
        /// <summary>
        /// A null node throws NullReferenceException here, as do the float and bool operators
        /// below, while SimpleJSON gives 0 or false.
        /// </summary>
        public static implicit operator int(JSONNode n) => n.AsInt;
        public static implicit operator float(JSONNode n) => n.AsFloat;
        public static implicit operator bool(JSONNode n) => n.AsBool;

        public override string ToString() => mToken?.ToString(Newtonsoft.Json.Formatting.None) ?? "";
    }
}
