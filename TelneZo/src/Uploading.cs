/*
 * Turns an uploading.com file page into a direct download link by replaying the site's download
 * form over raw sockets. catchLink fetches the page and takes the file name, the form fields and
 * the SID, cache and time cookies. It then posts the second-page form, counts down sixty seconds
 * in State, posts a get_link request and pulls the link from the reply. Cookies found in later
 * replies replace earlier ones and are returned along with the link. isValid only looks for the
 * download button, and resuming and multiple downloads are not offered.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net.Sockets;
using System.Drawing;
using Megaupload_Downloader;

namespace TelneZo
{
    public class Uploading : Megaupload_Downloader.DwnPlugin, AsyncStateReporter, IconType
    {
        #region IDwn.LinkGrabber
        public string server { get { return("uploading.com"); } }

        /// <summary>
        /// Returns {"BROKEN", ""} when no code field is found; otherwise it returns {link, "\n"
        /// plus the cookie string, "", file name}.
        /// </summary>
        public string[] catchLink(string url, string tempDir)
        {
            State = "Connecting";
            Uri uri = new Uri(url);
            Socket socket = Megaupload_Downloader.Func.initSock(uri);
            socket.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host + "\r\nUser-Agent: -\r\nConnection: Close" + STRING_TWO_CRLF));
            string Rep = "";
            byte[] buffer = new byte[256];
            int rep;
            // Reading stops once the gospunk script marker has arrived, so the rest of the page is
            // never read.
            while (!Rep.Contains("function gospunk()") && (rep = socket.Receive(buffer, buffer.Length, 0)) > 0)
                Rep += Encoding.ASCII.GetString(buffer, 0, rep);
            socket.Close();
            State = "Gathering informations";

            string Name = Regex.Match(Rep, @"Download file</h2><br/>[^<]*<h2>([^<]*)</h2>").Groups[1].Value;

            string Cache = cacheRegExp.Match(Rep).Groups[1].Value;
            string SID = SIDRegExp.Match(Rep).Groups[1].Value;
            string Post = "&file_id=";
            string id = Regex.Match(Rep, @"name=""code"" value=""([^\""]+)"" />").Groups[1].Value;
            // Prefixing "0" lets int.Parse accept an empty match as 0; for example, "123" becomes
            // "0123", which parses to 123.
            int time = int.Parse("0" + timeRegExp.Match(Rep).Groups[1].Value);

            if (String.IsNullOrEmpty(id))
                return new string[] { "BROKEN", "" };

            // Post now holds "&file_id=...&code=...". Its leading ampersand lets it follow the
            // action field both here and again in the get_link request.
            Post += Regex.Match(Rep, @"name=\""file_id\"" value=\""([^\""]+)\"" />").Groups[1].Value + "&code=" + id;

            uri = new Uri("http://uploading.com/files/get/" + id + "/");
            socket = Func.initSock(uri);
            // 18 is the length of "action=second_page", which comes before Post in the body.
            socket.Send(Encoding.ASCII.GetBytes("POST " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host + "\r\nUser-Agent: -\r\nReferer: " + url + "\r\nCookie: " + SID + Cache + "time=" + time + ";\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: " + (18 + Post.Length) + "\r\nConnection: Close" + STRING_TWO_CRLF + "action=second_page" + Post));
            Rep = "";
            buffer = new byte[1];
            // Reading one byte at a time stops exactly at the end of the headers, since only the
            // Set-Cookie headers of this reply are used.
            while (!Rep.Contains(STRING_TWO_CRLF) && (rep = socket.Receive(buffer, buffer.Length, 0)) > 0)
                Rep += Encoding.ASCII.GetString(buffer, 0, rep);
            socket.Close();
            if (cacheRegExp.IsMatch(Rep))
                Cache = cacheRegExp.Match(Rep).Groups[1].Value;
            if (timeRegExp.IsMatch(Rep))
                time = int.Parse("0" + timeRegExp.Match(Rep).Groups[1].Value);

            // The time cookie value, possibly updated by the second-page reply, goes into the
            // query string.
            uri = new Uri("http://uploading.com/files/get/?JsHttpRequest=" + time + "-xml");
            Post = "action=get_link" + Post + "&pass=undefined";

            // Counts State down from 60 to 1, one step per second, before the link is requested.
            for (int i = 0; i < 60; i++)
            {
                Thread.Sleep(1000);
                State = (60 - i).ToString();
            }
            State = "Waiting for the link";

            socket = Func.initSock(uri);
            socket.Send(Encoding.ASCII.GetBytes("POST " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host + "\r\nUser-Agent: -\r\nReferer: http://uploading.com/files/get/" + id + "/\r\nCookie: " + SID + Cache + "time=" + time + ";\r\nContent-Type: application/octet-stream; charset=UTF-8\r\nContent-Length: " + Post.Length + "\r\nConnection: Close\r\n\r\n" + Post));
            Rep = "";
            buffer = new byte[1];
            // Reads until the server closes the connection, because the link is in the body.
            while ((rep = socket.Receive(buffer, buffer.Length, 0)) > 0)
                Rep += Encoding.ASCII.GetString(buffer, 0, rep);
            socket.Close();
            // Null clears the status once the exchange has ended.
            State = null;

            if (cacheRegExp.IsMatch(Rep))
                Cache = cacheRegExp.Match(Rep).Groups[1].Value;
            if (timeRegExp.IsMatch(Rep))
                time = int.Parse("0" + timeRegExp.Match(Rep).Groups[1].Value);

            // The link arrives JSON-escaped, so "\/" is turned back into "/". If nothing matches,
            // the first element is empty.
            return new string[] { Regex.Match(Rep, "\"link\"\\:[ ]*\"([^\"]*)").Groups[1].Value.Replace(@"\/", "/"), "\n" + SID + Cache + "time=" + time + ";", "", Name };
        }

        public bool canResume { get { return(false); } }
        #endregion

        public Type captchaCatcher { set { } }

        public bool isValid(string url)
        {
            Uri uri = new Uri(url);
            Socket socket = Func.initSock(uri);
            socket.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Host + "\r\nUser-Agent: -\r\nConnection: Close" + STRING_TWO_CRLF));
            string Rep = "";
            byte[] buffer = new byte[socket.ReceiveBufferSize];
            int rep;
            // Stops at the end of the body or when the connection closes.
            while (!Rep.Contains("</body>") && (rep = socket.Receive(buffer, buffer.Length, 0)) > 0)
                Rep += Encoding.ASCII.GetString(buffer, 0, rep);
            socket.Close();

            return Rep.Contains("<button type=\"button\" onclick=\"if(typeof(gospunk) == 'function') gospunk();$('!downloadform').submit();\"");
        }

        public bool multiDownload { get { return(false); } }
        public Socket resume(long downloaded, string url, string tempDir) { return null; }

        #region IconType Membres
        /// <summary>
        /// The resource icon is disposed once it has been converted to a bitmap.
        /// </summary>
        public Image icon { get { using (Icon favicon = Properties.Resources.favicon) return favicon.ToBitmap(); } }
        #endregion

        #region AsyncStateReporter Membres
        private string state;
        public string State { get { return state; } set { state = value; } }
        #endregion

        private const string STRING_TWO_CRLF = "\r\n\r\n";

        /// <summary>
        /// Each pattern reads a cookie from Set-Cookie headers in any letter case. The cache and
        /// SID patterns keep the "name=value;" form so they can be joined straight into a Cookie
        /// header, while the time pattern captures only the digits.
        /// </summary>
        private static readonly Regex cacheRegExp = new Regex(@"set-cookie:[ ]*(cache=[^;]*;)", RegexOptions.IgnoreCase);
        private static readonly Regex SIDRegExp = new Regex(@"set-cookie:[ ]*(SID=[^;]*;)", RegexOptions.IgnoreCase);
        private static readonly Regex timeRegExp = new Regex(@"set-cookie:[ ]*time=([0-9]+);", RegexOptions.IgnoreCase);
    }
}
