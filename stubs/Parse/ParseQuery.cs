// Stand-in for the Parse SDK's ParseQuery<T>: finds the records of T's [ParseClassName] class.
// Each call returns a new query, as the SDK's do.
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject, new()
	{
		private readonly List<KeyValuePair<string, object>> conditions;
		private readonly int skip;
		private readonly int limit;

		public ParseQuery() : this(new List<KeyValuePair<string, object>>(), 0, 100)
		{
		}

		private ParseQuery(List<KeyValuePair<string, object>> conditions, int skip, int limit)
		{
			this.conditions = conditions;
			this.skip = skip;
			this.limit = limit;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			List<KeyValuePair<string, object>> more = new List<KeyValuePair<string, object>>(conditions);
			more.Add(new KeyValuePair<string, object>(key, value));
			return new ParseQuery<T>(more, skip, limit);
		}

		public ParseQuery<T> Skip(int count)
		{
			return new ParseQuery<T>(conditions, count, limit);
		}

		public ParseQuery<T> Limit(int count)
		{
			return new ParseQuery<T>(conditions, skip, count);
		}

		/// <summary>
		/// Completes on a worker thread; fails with a ParseException when the data cannot be read.
		/// </summary>
		public Task<IEnumerable<T>> FindAsync()
		{
			string className = ParseStore.ClassNameOf(typeof(T));
			return Task.Run(() =>
			{
				List<T> found = new List<T>();
				int skipped = 0;
				foreach (JsonElement record in ParseStore.Records(className))
				{
					bool matches = true;
					foreach (KeyValuePair<string, object> condition in conditions)
						matches &= ParseStore.Matches(record, condition.Key, condition.Value);
					if (!matches || skipped++ < skip)
						continue;
					if (found.Count >= limit)
						break;
					T result = new T();
					result.Load(record);
					found.Add(result);
				}
				return (IEnumerable<T>)found;
			});
		}
	}
}
