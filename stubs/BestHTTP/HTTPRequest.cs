// Stand-in for BestHTTP's HTTPRequest: sent over a shared HttpClient in the background. As an
// IEnumerator it can be waited on as a coroutine: MoveNext is true until the response or the failure is in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
	public class HTTPRequest : IEnumerator
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly Uri uri;
		private readonly HTTPMethods method;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private volatile bool finished;

		public HTTPRequest(Uri uri, HTTPMethods method)
		{
			this.uri = uri;
			this.method = method;
		}

		/// <summary>
		/// Set on a transport failure only: an answer with an error status is still a Response.
		/// </summary>
		public Exception Exception { get; private set; }

		public HTTPResponse Response { get; private set; }

		public object Current
		{
			get { return null; }
		}

		/// <summary>
		/// Sent as an application/x-www-form-urlencoded body.
		/// </summary>
		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public HTTPRequest Send()
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
			if (fields.Count > 0)
				message.Content = new FormUrlEncodedContent(fields);
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage answer = await client.SendAsync(message))
					{
						Response = new HTTPResponse(await answer.Content.ReadAsStringAsync());
					}
				}
				catch (Exception e)
				{
					Exception = e;
				}
				finally
				{
					message.Dispose();
					finished = true;
				}
			});
			return this;
		}

		public bool MoveNext()
		{
			return !finished;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
