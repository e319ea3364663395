// Stand-in for UnityEngine.WWW: real HTTP with HttpClient, which takes the standard http_proxy
// setting as it stands when the request is made (that is how the game's hosts reach the server stand-in).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly HttpClient client = new HttpClient (new HttpClientHandler { Proxy = HttpClient.DefaultProxy });
		readonly CancellationTokenSource cancel = new CancellationTokenSource ();
		readonly Task<byte[]> request;

		public WWW (string url) : this (url, null)
		{
		}

		public WWW (string url, byte[] postData)
		{
			request = Send (url, postData);
		}

		async Task<byte[]> Send (string url, byte[] postData)
		{
			HttpRequestMessage message = new HttpRequestMessage (postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				message.Content = new ByteArrayContent (postData);
				message.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue ("application/x-www-form-urlencoded");
			}
			HttpResponseMessage response = await client.SendAsync (message, cancel.Token);
			if (!response.IsSuccessStatusCode) {
				throw new HttpRequestException ((int)response.StatusCode + " " + response.ReasonPhrase);
			}
			return await response.Content.ReadAsByteArrayAsync (cancel.Token);
		}

		public bool isDone {
			get { return request.IsCompleted; }
		}

		public string error {
			get { return request.IsFaulted ? request.Exception.InnerException.Message : request.IsCanceled ? "canceled" : null; }
		}

		byte[] bytes {
			get { return request.IsCompletedSuccessfully ? request.Result : new byte[0]; }
		}

		public string text {
			get { return System.Text.Encoding.UTF8.GetString (bytes); }
		}

		// a PNG's size, read from its header
		public Texture2D texture {
			get {
				byte[] data = bytes;
				// Unlike Unity, which decodes the image into the texture, this stub decodes no
				// pixels; data shorter than 24 bytes keeps the 8 by 8 size.
				Texture2D texture = new Texture2D { name = "texture", width = 8, height = 8 };
				if (data.Length >= 24) {
					texture.width = data [16] << 24 | data [17] << 16 | data [18] << 8 | data [19];
					texture.height = data [20] << 24 | data [21] << 16 | data [22] << 8 | data [23];
				}
				return texture;
			}
		}

		public void Dispose ()
		{
			cancel.Cancel ();
			client.Dispose ();
		}
	}
}
