/*
 * Picks one YouTube video stream by quality and returns its resolved URL with a file name.
 * catchLink reads the watch page and builds a map from format id to URL out of fmt_url_map. It
 * uses fmt_list to record which format id serves each height in a ytq. The stored setting
 * youtube.Default.type, a single bit from 1 (1080p) to 16 (240p), chooses the slot. When that slot
 * is empty and the high option is on, lower qualities are tried next, then the list wraps to the
 * top. getOptions and setOptions expose and persist that setting, and resume repeats catchLink
 * before sending a ranged GET.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using BasePlugin.Properties;
using Megaupload_Downloader;

namespace BasePlugin {
	public class Youtube:DwnPlugin, OptionType, IconType {
		public static readonly Regex linksReg = new Regex(@"""fmt_url_map"": ""([^""]+)");
		public static readonly Regex nameReg = new Regex(@"<title>[^\-]+\-([^<]+)", RegexOptions.IgnorePatternWhitespace | RegexOptions.Singleline);
		/// <summary>
		/// One format entry, id|url, ending at a comma, a quote or the end of the data.
		/// </summary>
		public static readonly Regex linkReg = new Regex(@"(\d+)\|([^,""]+)(?:[,""]|$)");
		public static readonly Regex infoReg = new Regex("\"fmt_list\": \"([^\"]+)");
		/// <summary>
		/// Matches id\/WIDTHxHEIGHT followed by one character that is neither comma nor quote.
		/// Group 1 is the format id and group 2 the height.
		/// </summary>
		public static readonly Regex loadReg = new Regex(@"(\d+)\\/\d+x(\d+)[^,""]");
		/// <summary>
		/// Format ids by quality. The string indexer takes a height, and the int indexer takes the
		/// bit used in youtube.Default.type. Any unlisted key falls into the 240 slot.
		/// </summary>
		private struct ytq {
			public string p1080, p720, p480, p360, p240;
			public string this[string v] {
				get {
					switch(v) {
						case "1080":
							return p1080;
						case "720":
							return p720;
						case "480":
							return p480;
						case "360":
							return p360;
						default:
							return p240;
					}
				}
				set {
					switch(v) {
						case "1080":
							p1080 = value;
							break;
						case "720":
							p720 = value;
							break;
						case "480":
							p480 = value;
							break;
						case "360":
							p360 = value;
							break;
						default:
							p240 = value;
							break;
					}
				}
			}
			public string this[int v] {
				get {
					switch(v) {
						case 1:
							return p1080;
						case 2:
							return p720;
						case 4:
							return p480;
						case 8:
							return p360;
						default:
							return p240;
					}
				}
			}
		}

		#region DwnPlugin members
		public bool multiDownload { get { return true; } }
		public string server { get { return "www.youtube.com"; } }
		public string[] catchLink(string url, string tempDir) {
			Uri uri = new Uri(url);
			Socket soc = Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				"\r\nUser-Agent: -\r\n" + "Connection: Close\r\n\r\n"
			));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			// The swfConfig line marks the point after which no needed data is read.
			while(!temp.Contains("yt.flash.update(swfConfig, false);") && (retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			// A 303 status line means the video page is unavailable.
			if(temp.StartsWith("HTTP/1.1 303")) return new string[] { "broken", "" };
			string data = linksReg.Match(temp).Groups[1].Value;
			Dictionary<string, string> links = new Dictionary<string, string>();
			retn = 0;
			Match m = linkReg.Match(data);
			while(m.Success) {
				links.Add(m.Groups[1].Value, m.Groups[2].Value.Replace(@"\/", "/").Replace(@"\u0026", "&"));
				// Each search resumes at the running total of match lengths, so matching relies on
				// entries following one another from the start of data.
				retn += m.Length;
				m = linkReg.Match(data, retn);
			}
			retn = 0;
			data = infoReg.Match(temp).Groups[1].Value;
			m = loadReg.Match(data);
			ytq q = new ytq();
			while(m.Success) {
				if(links.ContainsKey(m.Groups[1].Value)) {
					// Only heights with a URL in links are kept, and a later format with the same
					// height replaces an earlier one.
					q[m.Groups[2].Value] = m.Groups[1].Value;
				}
				retn += m.Length;
				m = loadReg.Match(data, retn);
			}
			if(!string.IsNullOrEmpty(q[youtube.Default.type]) && Utilities.url.IsMatch(links[q[youtube.Default.type]])) {
				data = links[q[youtube.Default.type]];
			} else {
				if(youtube.Default.high) {
					// Doubling moves one step down in quality. Example: type 4 (480p) starts at 8;
					// if 360p is empty, b becomes 16, and if 240p is set, its link is used.
					byte b = (byte)(youtube.Default.type * 2);
					bool wrapped = false;
					while(true) {
						while((string.IsNullOrEmpty(q[b]) || !Utilities.url.IsMatch(links[q[b]])) && b < 32)
							b *= 2;
						// On the first reach of 32, b restarts at 1 (1080p) once. A second reach
						// of 32 means nothing usable was found.
						if(b != 32 || wrapped)
							break;
						b = 1;
						wrapped = true;
					}
					data = b == 32 ? "" : links[q[b]];
				} else data = "";
			}
			// An empty link is returned separately from "broken", so callers can tell a missing
			// quality from a missing video.
			if(data == "") return new string[] { "", "" };
			Utilities.getRedirect(data.Replace("videoplayback", "generate_204"), false); //this will simulate the display in the player
			// The name is the title text after its first hyphen, HTML-decoded, with .flv appended.
			return new string[] { Utilities.getRedirect(data, false), "", "", HttpUtility.HtmlDecode(nameReg.Match(temp).Groups[1].Value.Trim()) + ".flv" };
		}
		public string getOptions() {
			// Each element is checked when its bit is set in the stored type, so exactly one shows
			// as checked for values set by setOptions.
			return "<options tag=\"Youtube\">\n" +
				"\t<area text=\"Video quality\">\n" +
				"       <scrolldown name=\"Quality\">\n" +
				"           <element checked=\"" + ((youtube.Default.type & 1) == 1 ? "true" : "false") + "\">1080p(HD)</element>\n" +
				"           <element checked=\"" + ((youtube.Default.type & 2) == 2 ? "true" : "false") + "\">720p(HD)</element>\n" +
				"           <element checked=\"" + ((youtube.Default.type & 4) == 4 ? "true" : "false") + "\">480p</element>\n" +
				"           <element checked=\"" + ((youtube.Default.type & 8) == 8 ? "true" : "false") + "\">360p</element>\n" +
				"           <element checked=\"" + ((youtube.Default.type & 16) == 16 ? "true" : "false") + "\">240p</element>\n" +
				"       </scrolldown>\n" +
				"\t</area>\n" +
				"   <checker name=\"Get the highest quality if the selected is not found\" checked=\"" + (youtube.Default.high ? "true" : "false") + "\"></checker>\n" +
				"</options>";
		}
		public void setOptions(Dictionary<string, object> op) {
			// An unknown label leaves type unchanged. Both keys must be present and of the cast
			// types, or the lookup or cast throws.
			switch((string)op["Quality"]) {
				case "1080p(HD)":
					youtube.Default.type = 1;
					break;
				case "720p(HD)":
					youtube.Default.type = 2;
					break;
				case "480p":
					youtube.Default.type = 4;
					break;
				case "360p":
					youtube.Default.type = 8;
					break;
				case "240p":
					youtube.Default.type = 16;
					break;
			}
			youtube.Default.high = (bool)op["Get the highest quality if the selected is not found"];
			// Persists both settings, so later catchLink calls use them.
			youtube.Default.Save();
		}
		public Socket resume(long downloaded, string url, string tempDir) {
			// Runs the full page scrape again, so the quality choice follows the current settings.
			string[] s = catchLink(url, tempDir);
			if(s[0] == "" || s[0] == "broken") return null;
			Uri uri = new Uri(s[0]);
			Socket soc = Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost:" + uri.Host +
				"\r\nUser-Agent: -\r\nKeep-Alive: 300\r\nConnection: keep-alive\r\nRange: bytes=" + downloaded.ToString() + "-\r\n\r\n"
			));
			return soc;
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
			// Only the status line is needed, so reading stops at the first CRLF.
			while(!temp.Contains("\r\n") && (retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			if(temp.StartsWith("HTTP/1.1 303")) return false;
			return true;
		}

		public bool canResume { get { return true; } }
		public System.Type captchaCatcher { set { } }
		#endregion
		#region IconType Members
		public Image icon { get { return Resources.Youtube_32x32; } }
		#endregion
	}
}
