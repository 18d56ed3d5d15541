/*
 * Resolves a Depositfiles page to a direct download URL and opens ranged downloads from it.
 * catchLink posts a form flag to the page and reads the whole reply. It then waits sixty seconds
 * while publishing a countdown through State, fetches the get_file.php fragment named in the page,
 * and takes the form action from it. resume repeats the whole catchLink sequence, wait included,
 * on every call.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace BasePlugin {
	public class Depositfiles : Megaupload_Downloader.DwnPlugin, Megaupload_Downloader.AsyncStateReporter {
		#region Fields and Regect
		/// <summary>
		/// Captures the path inside a .load('/...') call without its leading slash, e.g.
		/// get_file.php?fid=abc, so it can be appended to the site root.
		/// </summary>
		private static readonly Regex getCatch = new Regex(@"\.load\('/(get_file\.php\?fid=[^']+)'");
		private static readonly Regex link = new Regex("<form action=\"([^\"]+)");
		/// <summary>
		/// Countdown text exposed through State: "60" down to "1" during the wait in catchLink,
		/// null before and after.
		/// </summary>
		private string state;
		#endregion
		#region Properties
		public bool multiDownload { get { return false; } }
		public string[] catchLink(string url, string tempDir) {
			// Only one redirect hop is resolved before the POST is sent.
			Uri uri = new Uri(Utilities.getRedirect(url, false));
			Socket soc = Megaupload_Downloader.Func.initSock(uri);
			// Content-Length 16 is the exact length of the gateway_result=1 body, so the two must
			// change together.
			soc.Send(Encoding.ASCII.GetBytes("POST " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\nConnection: Close\r\nContent-Type: application/x-www-form-urlencoded\r\n" +
				"Content-Length: 16\r\n\r\ngateway_result=1"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			while((retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			// "broken" marks a removed file, as distinct from an empty first element when a link
			// could not be found.
			if(temp.Contains("Such file does not exist or it has been removed for infringement of copyrights."))
				return new string[] { "broken", "" };
			// Each step sleeps before updating, so State reads "60" after one second and "1" after
			// sixty, then is cleared.
			for(retn = 0; retn < 60; retn++) {
				System.Threading.Thread.Sleep(1000);
				state = (60 - retn).ToString();
			}
			state = null;
			// If the fragment path is not found, the group is empty and the request goes to the
			// site root.
			uri = new Uri(Utilities.getRedirect("http://depositfiles.com/" + getCatch.Match(temp).Groups[1].Value, false));
			soc = Megaupload_Downloader.Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\nConnection: Close\r\n\r\n"
			));
			temp = "";
			buffer = new byte[soc.ReceiveBufferSize];
			// Reading stops once the download button markup is in temp, since the form action
			// comes before it.
			while((retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 &&
				!temp.Contains("<input class=\"download\" value=\"Download the file\" type=\"submit\"/>")) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			return new string[] { link.Match(temp).Groups[1].Value, "" };
		}

		/// <summary>
		/// Each resume costs a fresh sixty-second wait. The returned socket has the ranged request
		/// sent, and its response, headers included, is left for the caller to read.
		/// </summary>
		public Socket resume(long downloaded, string url, string tempDir) {
			string[] s = catchLink(url, tempDir);
			if(s[0] == "" || s[0] == "broken") return null;
			Uri uri = new Uri(s[0]);
			Socket soc = Megaupload_Downloader.Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost:" + uri.Host +
				"\r\nUser-Agent: -\r\nKeep-Alive: 300\r\nConnection: keep-alive\r\nRange: bytes=" + downloaded.ToString() + "-\r\n\r\n"
			));
			return soc;
		}

		public bool isValid(string url) {
			Uri uri = new Uri(Utilities.getRedirect(url, false));
			Socket soc = Megaupload_Downloader.Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\n" + "Connection: Close\r\n\r\n"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			while((retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 &&
				!temp.Contains("<input class=\"download\" value=\"Download the file\" type=\"submit\"/>")) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			return !temp.Contains("Such file does not exist or it has been removed for infringement of copyrights.");
		}

		public bool canResume { get { return true; } }
		public System.Type captchaCatcher { set { } }
		public string server { get { return "depositfiles.com"; } }
		public string State { get { return state; } set { state = value; } }
		#endregion
	}
}
