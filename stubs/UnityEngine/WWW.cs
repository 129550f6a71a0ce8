// Stand-in for the Unity engine's WWW: a real request for http(s) and file addresses, in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();
		private volatile bool done;
		private volatile float fetched;
		private byte[] data;

		public WWW(string url)
		{
			Task.Run(() => Fetch(url));
		}

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : fetched; } }
		public string error { get; private set; }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// Only the PNG size is read here; Unity decodes the pixels.
		/// </summary>
		public Texture2D texture { get { return Texture2D.FromImage(data); } }

		private async Task Fetch(string url)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile)
				{
					data = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				using (HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
				{
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
						return;
					}
					long total = response.Content.Headers.ContentLength ?? -1;
					using (Stream stream = await response.Content.ReadAsStreamAsync())
					using (var buffer = new MemoryStream())
					{
						byte[] chunk = new byte[16384];
						int read;
						while ((read = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
						{
							buffer.Write(chunk, 0, read);
							if (total > 0)
							{
								fetched = (float)buffer.Length / total;
							}
						}
						data = buffer.ToArray();
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			finally
			{
				done = true;
			}
		}

		/// <summary>
		/// Does nothing here, so the request runs on; Unity's Dispose aborts it.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
