// Stand-in for BestHTTP's HTTPResponse: the body the server answered with, whatever its status.
namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(string dataAsText)
		{
			DataAsText = dataAsText;
		}

		public string DataAsText { get; private set; }
	}
}
