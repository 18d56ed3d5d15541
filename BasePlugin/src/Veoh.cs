using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using Megaupload_Downloader;
using System.Text.RegularExpressions;

namespace BasePlugin
{
    public class Veoh
    {
        public const string server = "www.veoh.com";

        
        public static void setCaptchaType(Type chpt)
        {
            
        }

        public static string[] catchLink(string url, string tempDir)
        {
            Uri link = new Uri(Utilities.getRedirect(url, false));
            Socket conn = Func.initSock(link);
            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery +
               " HTTP/1.1\r\nHost: " + link.Host + "\r\nUser-Agent: -\r\n" +
                "Connection: Close\r\n\r\n"));
            string res = "";
            byte[] buff = new byte[conn.ReceiveBufferSize];
            int r;
            while ((r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0 &&
                !res.Contains("var watchHash ="))
                res += Encoding.ASCII.GetString(buff, 0, r);

            if (res.Contains("The content for this video is no longer available"))
                return new string[] { "broken", "" };

            string head = res.Remove(res.IndexOf("\r\n\r\n"));

            if (head.Contains("\r\nLocation:"))
            {
                url = head.Substring(head.IndexOf("\r\nLocation:") + "\r\nLocation:".Length);
                url = url.Remove(url.IndexOf("\r\n")).Trim();
                url = url.Contains(server) ? url : "http://" + server + url;
                return catchLink(url, tempDir);
            }
            
            string apiID = Regex.Match(res, "\"apiID\":\"([^\"]*)").Groups[1].Value;
            string hash = Regex.Match(res, "var permalinkId = '([^']*)").Groups[1].Value;
            if (apiID == "")
                return new string[2];

            if (hash == "" && url.Contains("%3D"))
            {
                string url2 = url.Replace("%3D", "/");
                hash = url2.Substring(url2.LastIndexOf("/") + 1);
            }
            else if (hash == "")
                return new string[2];

            string j_url = "http://www.veoh.com/rest/v2/execute.xml?apiKey="+apiID+"&method=veoh.search.search&type=video&maxResults=1&permalink="+hash;
            link = new Uri(j_url);
            conn = Func.initSock(link);
            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery +
               " HTTP/1.1\r\nHost: " + link.Host + "\r\nUser-Agent: -\r\n" +
                "Connection: Close\r\n\r\n"));
            res = "";
            while ((r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0)
                res += Encoding.ASCII.GetString(buff, 0, r);

            if (res.Contains("isExternalMedia=\"true\""))
            {
                link = new Uri(Regex.Match(res, "aowPermalink=\"([^\"]*)").Groups[1].Value);
                switch (link.Host)
                {
                    case "www.divshare.com":
                        return new Divshare().catchLink(link.OriginalString, tempDir);
                    case "www.youtube.com":
                        return new Youtube().catchLink(link.OriginalString, tempDir);
                    case "www.megavideo.com":
                        return new Megavideo().catchLink(link.OriginalString, tempDir);
                    default:
                        return new string[] { link.OriginalString, "" };
                }
            }

            j_url = Regex.Match(res, "fullPreviewHashPath=\"([^\"]*)").Groups[1].Value;

            string videoName = Regex.Match(res, "title=\"([^\"]*)").Groups[1].Value;

            link = new Uri(j_url);
            conn = Func.initSock(link);
            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery +
               " HTTP/1.1\r\nHost: " + link.Host + "\r\nUser-Agent: -\r\n" +
                "Connection: Close\r\n\r\n"));
            res = "";
            while (!res.Contains("\r\n\r\n") && (r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0)
                res += Encoding.ASCII.GetString(buff, 0, r);

            j_url = Regex.Match(res, "Location\\: ([^\r]*)").Groups[1].Value;


            return new string[] { j_url, "", "", videoName };
        }


        public static Socket resume(long downloaded, string url, string tempDir)
        {
            string[] downInfo = catchLink(url, tempDir);
            if (downInfo[0] == "")
                return null;
            Uri link = new Uri(downInfo[0]);
            Socket conn = Func.initSock(link);
            conn.Send(ASCIIEncoding.ASCII.GetBytes("GET " + link.PathAndQuery
                + " HTTP/1.1\r\nHost:"+link.Host + "\r\nUser-Agent: -\r\nKeep-Alive: 300\r\nConnection: keep-alive\r\nRange: bytes="
                + downloaded.ToString() + "-\r\n\r\n"));
            return conn;
        }


        public static bool isValid(string url)
        {
            Uri link = new Uri(Utilities.getRedirect(url, false));
            Socket conn = Func.initSock(link);

            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery + " HTTP/1.1\r\nHost: "
                + link.Host + "\r\nUser-Agent: -\r\nConnection: Close\r\n\r\n"));

            string res = "";
            byte[] buff = new byte[conn.ReceiveBufferSize];
            int r;
            while ((r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0 &&
                !res.Contains("var watchHash ="))
                res += Encoding.ASCII.GetString(buff, 0, r);

            if (res.Contains("The content for this video is no longer available"))
                return false;
            return true;
        }
    }
}
