// Stand-in for the Parse SDK's ParseRelation<T>: a handle on a relation field of an object.
namespace Parse
{
	public class ParseRelation<T> where T : ParseObject
	{
		internal ParseRelation(ParseObject parent, string key)
		{
			Parent = parent;
			Key = key;
		}

		internal ParseObject Parent { get; private set; }

		internal string Key { get; private set; }
	}
}
