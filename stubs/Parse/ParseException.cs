// Stand-in for the Parse SDK's ParseException: the server's error code and message.
using System;

namespace Parse
{
	public class ParseException : Exception
	{
		public ParseException(int code, string message) : base(message)
		{
			Code = code;
		}

		public int Code { get; private set; }
	}
}
