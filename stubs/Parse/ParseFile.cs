// Stand-in for the Parse SDK's ParseFile: a file field, read from a {"__type":"File"} record.
using System;

namespace Parse
{
	public class ParseFile
	{
		internal ParseFile(string name, Uri url)
		{
			Name = name;
			Url = url;
		}

		public string Name { get; private set; }

		public Uri Url { get; private set; }
	}
}
