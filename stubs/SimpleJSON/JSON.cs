// Stand-in for SimpleJSON: JSON.Parse and JSONNode, handed on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument document = JsonDocument.Parse(aJSON))
			{
				return new JSONNode(document.RootElement.Clone());
			}
		}
	}

	public class JSONNode
	{
		private readonly JsonElement element;

		internal JSONNode(JsonElement element)
		{
			this.element = element;
		}

		/// <summary>
		/// A missing key, or a node that is not an object, throws KeyNotFoundException.
		/// </summary>
		public JSONNode this[string aKey]
		{
			get
			{
				JsonElement child;
				if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(aKey, out child))
					throw new KeyNotFoundException("No key \"" + aKey + "\" in " + element.ValueKind + " node.");
				return new JSONNode(child);
			}
		}

		/// <summary>
		/// An index out of range, or a node that is not an array, throws KeyNotFoundException.
		/// </summary>
		public JSONNode this[int aIndex]
		{
			get
			{
				if (element.ValueKind != JsonValueKind.Array || aIndex < 0 || aIndex >= element.GetArrayLength())
					throw new KeyNotFoundException("No index " + aIndex + " in " + element.ValueKind + " node.");
				return new JSONNode(element[aIndex]);
			}
		}

		/// <summary>
		/// A string's text; a number or boolean as written; "null" for null; empty for an object or array.
		/// </summary>
		public string Value
		{
			get
			{
				switch (element.ValueKind)
				{
					case JsonValueKind.String:
						return element.GetString();
					case JsonValueKind.Object:
					case JsonValueKind.Array:
						return string.Empty;
					default:
						return element.GetRawText();
				}
			}
		}
	}
}
