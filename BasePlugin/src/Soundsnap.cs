/*
 * Maps a Soundsnap sound page to its audio stream. It reads the page until the first /node/ link
 * and takes the numeric node id from the login-destination link. It then builds an /audio/play/
 * URL and resolves one redirect on it. Downloads can run in parallel but cannot be resumed.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Megaupload_Downloader;

namespace BasePlugin {
	public class Soundsnap:DwnPlugin {
		public string server { get { return "www.soundsnap.com"; } }
		public string[] catchLink(string url, string tempDir) {
			Uri uri = new Uri(url);
			Socket soc = Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\n" + "Connection: Close\r\n\r\n"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			// Reading stops at the first node link, so the login link must appear earlier in the
			// page to be captured.
			while((retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 &&
				!temp.Contains("<a href=\"/node/")) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			if(temp.Contains("<p>Sorry, unable to find that page. You might find the"))
				return new string[] { "broken", "" };
			// Example: href="/user/login?destination=node/4521 yields 4521; if nothing matches,
			// the URL ends in /play/ with no id.
			temp = Regex.Match(temp, "href=\"/user/login\\?destination=node/([0-9]+)").Groups[1].Value;
			return new string[] { Utilities.getRedirect("http://www.soundsnap.com/audio/play/" + temp, false), "" };
		}

		public bool isValid(string url) {
			Uri uri = new Uri(url);
			Socket soc = Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\n" + "Connection: Close\r\n\r\n"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			while((retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 &&
				!temp.Contains("<a href=\"/node/")) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			if(temp.Contains("<p>Sorry, unable to find that page. You might find the"))
				return false;
			return true;
		}

		public bool canResume { get { return false; } }
		public System.Type captchaCatcher { set { } }
		/// <summary>
		/// Reported as true, while canResume is false, so resume is never expected to return a
		/// socket.
		/// </summary>
		public bool multiDownload { get { return true; } }
		public Socket resume(long downloaded, string url, string tempDir) {
			return null;
		}
	}
}
