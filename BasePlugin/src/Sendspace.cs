/*
 * Resolves a Sendspace page to its download link by posting the regular-download form value.
 * catchLink reads until a marker image, reports removed files as "broken", and follows one
 * redirect on the scraped downlink href. isValid sends the same POST and checks only for the
 * removal message. resume calls catchLink again and opens a ranged GET on the result.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Megaupload_Downloader;

namespace BasePlugin {
	class Sendspace:DwnPlugin {
		public string server { get { return "www.sendspace.com"; } }
		public string[] catchLink(string url, string tempDir) {
			Uri uri = new Uri(url);
			Socket soc = Func.initSock(uri);
			// Content-Length 37 equals the length of the form body, so both must change together.
			soc.Send(Encoding.ASCII.GetBytes("POST " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\nConnection: Close\r\nContent-Type: application/x-www-form-urlencoded\r\n" +
				"Content-Length: 37\r\n\r\ndownload=%C2%A0REGULAR+DOWNLOAD%C2%A0"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			// The marker is checked before appending, so the chunk that completes it is still
			// added first.
			while((retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 &&
				!temp.Contains("<img src=/images/spacer.gif width=1 height=10 />")) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			if(temp.Contains("Sorry, the file you requested is not available.</span>"))
				return new string[] { "broken", "" };
			// A missing downlink gives an empty href, which is passed to getRedirect as is.
			return new string[] { Utilities.getRedirect(Regex.Match(temp, "<a id=\"downlink\" class=\"mango\" href=\"([^\"]*)").Groups[1].Value, false), "" };
		}
		public Socket resume(long downloaded, string url, string tempDir) {
			string[] s = catchLink(url, tempDir);
			// Both the empty and "broken" outcomes of catchLink end the resume with null.
			if(s[0] == "" || s[0] == "broken") return null;
			Uri uri = new Uri(s[0]);
			Socket soc = Func.initSock(uri);
			// Range: bytes=N- asks for everything from offset N. The socket is returned with the
			// response unread.
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost:" + uri.Host +
				"\r\nUser-Agent: -\r\nKeep-Alive: 300\r\nConnection: keep-alive\r\nRange: bytes=" + downloaded.ToString() + "-\r\n\r\n"
			));
			return soc;
		}

		public bool isValid(string url) {
			Uri uri = new Uri(url);
			Socket soc = Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("POST " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\nConnection: Close\r\nContent-Type: application/x-www-form-urlencoded\r\n" +
				"Content-Length: 37\r\n\r\ndownload=%C2%A0REGULAR+DOWNLOAD%C2%A0"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			// The same POST as catchLink, repeated here because isValid only needs the removal
			// check.
			while((retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 &&
				!temp.Contains("<img src=/images/spacer.gif width=1 height=10 />")) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			if(temp.Contains("Sorry, the file you requested is not available.</span>"))
				return false;
			return true;
		}

		public bool canResume { get { return true; } }
		public System.Type captchaCatcher { set { } }
		public bool multiDownload { get { return false; } }
	}
}
