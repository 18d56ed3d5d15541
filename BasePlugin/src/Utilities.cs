/*
 * Shared helpers for the plugins: a loose URL regex, a redirect resolver over raw sockets, and a
 * JScript evaluator. getRedirect sends a plain GET, reads only the response headers, and returns
 * either the original URL or the Location target.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace BasePlugin {
	public class Utilities {
		/// <summary>
		/// Matches http or https followed by common URL characters; it checks form only and does
		/// not reach the server.
		/// </summary>
		public static readonly Regex url = new Regex(@"http[s]{0,1}\://[0-9a-zA-Z!\*'\(\);\:@&=\-\+\$\,/\?%_#\[\]\.]+");
		public static string getRedirect(string oldUrl, bool recursively) {
			Uri uri = new Uri(oldUrl);
			Socket soc = Megaupload_Downloader.Func.initSock(uri);
			soc.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host +
				   "\r\nUser-Agent: -\r\n" + "Connection: Close\r\n\r\n"
			   ));
			string temp = "";
			byte[] buffer = new byte[soc.ReceiveBufferSize];
			int retn;
			// Only the header block is needed, so reading ends at the first blank line.
			while(!temp.Contains("\r\n\r\n") && (retn = soc.Receive(buffer, buffer.Length, SocketFlags.None)) > 0) {
				temp += Encoding.ASCII.GetString(buffer, 0, retn);
			}
			soc.Close();
			if(!temp.ToLower().Contains("\r\nlocation:")) return oldUrl;
			temp = Regex.Match(temp, @"\r\nlocation: ([^\r]*)\r\n", RegexOptions.IgnoreCase).Groups[1].Value;
			if(!temp.StartsWith("http://") && !temp.StartsWith("https://")) {
				temp = oldUrl.Remove(oldUrl.IndexOf('/', 8)) + temp;
			}
			// With recursively set, hops continue until a reply has no Location header.
			return recursively ? getRedirect(temp, true) : temp;
		}

		public static object javascriptEvaluate(string js) {
			// Blank or whitespace-only input is rejected before an engine is created. Each call
			// builds a new VsaEngine.
			if(js.Trim() == "") throw new ArgumentException("Deve esserci qualcosa da compilare!!");
			return Eval.JScriptEvaluate(js, VsaEngine.CreateEngine());
		}
	}
}
