// Replacement for LitJson (not served by NuGet): JsonData and JsonMapper.ToObject with the members
// the scripts call, handing on to System.Text.Json. A JSON null reads back as null.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LitJson
{
	public class JsonData
	{
		JsonNode node;

		public JsonData ()
		{
		}

		JsonData (JsonNode node)
		{
			this.node = node;
		}

		static JsonData Wrap (JsonNode node)
		{
			return node == null ? null : new JsonData (node);
		}

		/// <summary>
		/// A node already in a tree is stored as a copy, where LitJson would share the same object.
		/// </summary>
		static JsonNode Unwrap (JsonData data)
		{
			return data?.node?.Parent == null ? data?.node : data.node.DeepClone ();
		}

		JsonObject Object {
			get { return (JsonObject)(node ??= new JsonObject ()); }
		}

		JsonArray Array {
			get { return (JsonArray)(node ??= new JsonArray ()); }
		}

		/// <summary>
		/// A missing key reads as null here, where LitJson throws KeyNotFoundException.
		/// </summary>
		public JsonData this [string key] {
			get { return Wrap (Object [key]); }
			set { Object [key] = Unwrap (value); }
		}

		public JsonData this [int index] {
			get { return Wrap (Array [index]); }
			set { Array [index] = Unwrap (value); }
		}

		public int Count {
			get { return node is JsonArray array ? array.Count : Object.Count; }
		}

		public int Add (JsonData value)
		{
			Array.Add (Unwrap (value));
			return Array.Count - 1;
		}

		public string ToJson ()
		{
			return (node ?? Object).ToJsonString ();
		}

		public override string ToString ()
		{
			if (node is JsonValue value && value.GetValueKind () == JsonValueKind.String) {
				return value.GetValue<string> ();
			}
			return node?.ToJsonString ();
		}

		public static explicit operator bool (JsonData data)
		{
			return data.node.GetValue<bool> ();
		}

		public static implicit operator JsonData (string value) { return new JsonData (JsonValue.Create (value)); }
		public static implicit operator JsonData (int value) { return new JsonData (JsonValue.Create (value)); }
		public static implicit operator JsonData (bool value) { return new JsonData (JsonValue.Create (value)); }

		internal static JsonData Parse (string json)
		{
			return Wrap (JsonNode.Parse (json));
		}
	}

	public static class JsonMapper
	{
		public static JsonData ToObject (string json)
		{
			return JsonData.Parse (json);
		}
	}
}
