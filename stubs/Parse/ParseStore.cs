// Stand-in for the Parse backend: the records of every class are read from the JSON file named by
// the environment variable PARSE_DATA_FILE at each request, as {"ClassName":[{record}, ...], ...};
// a sign-up is written into the file's "_User" records, so it lasts beyond the run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Parse
{
	internal static class ParseStore
	{
		/// <summary>
		/// Held while a sign-up reads the records and writes its user, so two sign-ups do not overlap.
		/// </summary>
		internal static readonly object Writing = new object();

		internal static string ClassNameOf(Type type)
		{
			ParseClassNameAttribute name = type.GetCustomAttribute<ParseClassNameAttribute>();
			if (name == null)
				throw new InvalidOperationException(type.Name + " has no [ParseClassName].");
			return name.ClassName;
		}

		private static string DataFile()
		{
			string path = Environment.GetEnvironmentVariable("PARSE_DATA_FILE");
			if (string.IsNullOrEmpty(path))
				throw new ParseException(100, "PARSE_DATA_FILE is not set: there is no Parse data to read.");
			return path;
		}

		internal static List<JsonElement> Records(string className)
		{
			string path = DataFile();
			List<JsonElement> records = new List<JsonElement>();
			try
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
				{
					JsonElement list;
					if (document.RootElement.TryGetProperty(className, out list))
					{
						foreach (JsonElement record in list.EnumerateArray())
							records.Add(record.Clone());
					}
				}
			}
			catch (Exception e)
			{
				throw new ParseException(100, "Could not read the Parse data in " + path + ": " + e.Message);
			}
			return records;
		}

		/// <summary>
		/// Appends a record to the class's records in the data file.
		/// </summary>
		internal static void Add(string className, object record)
		{
			string path = DataFile();
			JsonObject data = JsonNode.Parse(File.ReadAllText(path)).AsObject();
			if (!(data[className] is JsonArray list))
				data[className] = list = new JsonArray();
			list.Add(JsonSerializer.SerializeToNode(record));
			File.WriteAllText(path, data.ToJsonString());
		}

		internal static string Text(JsonElement record, string key)
		{
			JsonElement value;
			if (record.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.String)
				return value.GetString();
			return null;
		}

		internal static string NewObjectId()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			char[] id = new char[10];
			for (int i = 0; i < id.Length; i++)
				id[i] = chars[Random.Shared.Next(chars.Length)];
			return new string(id);
		}

		/// <summary>
		/// WhereEqualTo: the record's field holds the same JSON value; a missing field matches nothing.
		/// </summary>
		internal static bool Matches(JsonElement record, string key, object wanted)
		{
			JsonElement value;
			return record.TryGetProperty(key, out value) && JsonElement.DeepEquals(value, JsonSerializer.SerializeToElement(wanted));
		}

		/// <summary>
		/// Turns a stored value (a JSON value from the file, or one set locally) into the type asked for.
		/// </summary>
		internal static object Convert(object value, Type type)
		{
			if (value is JsonElement)
				return FromJson((JsonElement)value, type);
			if (value == null ? !type.IsValueType : type.IsInstanceOfType(value))
				return value;
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			throw new InvalidCastException("Cannot read " + (value == null ? "null" : "a " + value.GetType().Name) + " as " + type.Name + ".");
		}

		private static object FromJson(JsonElement value, Type type)
		{
			switch (value.ValueKind)
			{
				case JsonValueKind.Null:
					if (!type.IsValueType)
						return null;
					break;
				case JsonValueKind.String:
					if (type == typeof(string))
						return value.GetString();
					break;
				case JsonValueKind.True:
				case JsonValueKind.False:
					if (type == typeof(bool))
						return value.GetBoolean();
					break;
				case JsonValueKind.Number:
					TypeCode code = Type.GetTypeCode(type);
					if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
					{
						long whole;
						object number = value.TryGetInt64(out whole) ? (object)whole : value.GetDouble();
						return System.Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
					}
					break;
				case JsonValueKind.Array:
					if (type.IsGenericType && type.GetGenericArguments().Length == 1)
					{
						Type itemType = type.GetGenericArguments()[0];
						IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
						if (type.IsInstanceOfType(list))
						{
							foreach (JsonElement item in value.EnumerateArray())
								list.Add(FromJson(item, itemType));
							return list;
						}
					}
					break;
				case JsonValueKind.Object:
					string kind = Text(value, "__type");
					if (kind == "File" && type.IsAssignableFrom(typeof(ParseFile)))
						return new ParseFile(Text(value, "name"), new Uri(Text(value, "url")));
					if ((kind == "Pointer" || kind == "Object") && typeof(ParseObject).IsAssignableFrom(type) && !type.IsAbstract)
					{
						string className = Text(value, "className");
						if (type != typeof(ParseObject) && ClassNameOf(type) != className)
							throw new InvalidCastException("A pointer to " + className + " is not a " + type.Name + ".");
						// A pointer comes unfetched, with its objectId only; an included object comes with its fields.
						ParseObject target = (ParseObject)Activator.CreateInstance(type);
						target.Load(value);
						return target;
					}
					break;
			}
			throw new InvalidCastException("Cannot read a JSON " + value.ValueKind + " as " + type.Name + ".");
		}
	}
}
