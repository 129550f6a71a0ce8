// Stand-in for the Parse SDK's ParseObject: one record of a server class, its fields loaded from
// the stand-in's data file (see ParseStore) or set locally.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace Parse
{
	public class ParseObject
	{
		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public string ObjectId { get; set; }

		/// <summary>
		/// A missing key throws KeyNotFoundException, as Parse does.
		/// </summary>
		public T Get<T>(string key)
		{
			object value;
			lock (fields)
			{
				if (!fields.TryGetValue(key, out value))
					throw new KeyNotFoundException("Key '" + key + "' was not found on this " + ParseStore.ClassNameOf(GetType()) + " object.");
			}
			return (T)ParseStore.Convert(value, typeof(T));
		}

		/// <summary>
		/// propertyName is the C# property; its [ParseFieldName] gives the field the value is stored under.
		/// </summary>
		protected void SetProperty<T>(T value, string propertyName)
		{
			string key = propertyName;
			for (Type type = GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property == null)
					continue;
				ParseFieldNameAttribute field = property.GetCustomAttribute<ParseFieldNameAttribute>();
				if (field != null)
					key = field.FieldName;
				break;
			}
			lock (fields)
			{
				fields[key] = value;
			}
		}

		public ParseRelation<T> GetRelation<T>(string key) where T : ParseObject
		{
			return new ParseRelation<T>(this, key);
		}

		internal bool Has(string key)
		{
			lock (fields)
			{
				return fields.ContainsKey(key);
			}
		}

		/// <summary>
		/// Takes the fields of a record as the server sends it; a user's password is never sent back.
		/// </summary>
		internal void Load(JsonElement record)
		{
			lock (fields)
			{
				foreach (JsonProperty property in record.EnumerateObject())
				{
					if (property.Name == "objectId")
						ObjectId = property.Value.GetString();
					else if (property.Name != "__type" && property.Name != "className" && !(this is ParseUser && property.Name == "password"))
						fields[property.Name] = property.Value.Clone();
				}
			}
		}
	}
}
