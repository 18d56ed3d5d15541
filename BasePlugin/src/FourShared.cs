/*
 * Turns a 4shared file page into a direct link by making two requests over one keep-alive
 * connection. The first reads only the response headers, to take a cookie from them. The second
 * asks for the page's /get/ variant with that cookie and scrapes the link from it. isValid asks
 * for the Italian page and looks for its error sentence, and resume is not supported.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Megaupload_Downloader;

namespace BasePlugin {
	class FourShared:DwnPlugin {
		private readonly Regex linker = new Regex("none;\" id='divDLStart'>[^<]+<a href='([^']+)'", RegexOptions.Singleline);
		/// <summary>
		/// Takes the first Set-Cookie whose value is exactly 1, keeping name=1 for the Cookie
		/// header.
		/// </summary>
		private readonly Regex cookie = new Regex("Set-Cookie: ([^=]+=1);", RegexOptions.Multiline | RegexOptions.IgnoreCase);

		#region Members of DwnPlugin
		public string server { get { return "www.4shared.com"; } }
		public System.Type captchaCatcher { set {} }
		public string[] catchLink(string url, string tempDir) {
			Uri uri = new Uri(url);
			Socket soc = Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\nKeep-Alive: 115\r\nConnection: Keep-Alive\r\n\r\n"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			// Stops at the end of the headers; the body of this first reply is not read before the
			// next request.
			while(!temp.Contains("\r\n\r\n") && (retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			string cookies = cookie.Match(temp).Groups[1].Value;
			// Rewrites /file/ to /get/ in the path, e.g. /file/123/x.html becomes /get/123/x.html.
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery.Replace("/file/", "/get/") + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\nCookie: " + cookies + "\r\nConnection: Close\r\n\r\n"
			));
			temp = "";
			while(!temp.Contains("<div class=\"wait_circle") && (retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			temp = linker.Match(temp).Groups[1].Value;
			// An empty match is reported as "broken", not as an empty link.
			if(temp == "") return new string[] { "broken", "" };
			return new string[] { temp, "", "20", temp.Remove(temp.IndexOf("?")).Substring(temp.LastIndexOf("/") + 1) };
		}

		public bool isValid(string url) {
			Uri uri = new Uri(url);
			Socket soc = Func.initSock(uri);
			// The language cookie selects the Italian page, which is what the message check below
			// expects.
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\nCookie: 4langcookie=it\r\nConnection: Close\r\n\r\n"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			while(!temp.Contains("</body>") && (retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0) {
				temp += Encoding.UTF8.GetString(buffer, 0, retn);
			}
			soc.Close();
			return !temp.Contains("Il link al file che hai richiesto non è valido.");
		}

		public Socket resume(long downloaded, string url, string tempDir) {
			return null;
		}

		public bool canResume { get { return false; } }
		public bool multiDownload { get { return false; } }
		#endregion
	}
}
