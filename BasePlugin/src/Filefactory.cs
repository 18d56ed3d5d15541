using System;
using System.Text;
using System.Net.Sockets;
using Megaupload_Downloader;
using System.Text.RegularExpressions;

// Add Microsoft.JScript as reference

namespace BasePlugin
{
    public class Filefactory : DwnPlugin
    {
        public bool multiDownload
        {
            get
            {
                return false;
            }
        }
        public string server
        {
            get
            {
                return "www.filefactory.com";
            }
        }

        public string[] catchLink(string url, string tempDir)
        {
            Uri link = new Uri(url);
            Socket conn = Func.initSock(link);
            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery
                + " HTTP/1.1\r\nHost: " + link.Host + "\r\nUser-Agent: -\r\nConnection: Close\r\n\r\n"));
            string res = "";
            byte[] buff = new byte[conn.ReceiveBufferSize];
            int r;
            while ((r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0 &&
                !res.Contains("<input class=\"download\" value=\"Download the file\" type=\"submit\"/>"))
                    res += Encoding.ASCII.GetString(buff, 0, r);
            conn.Close();

            if (res.Contains("<strong>Sorry, this file is no longer available."))
                return new string[] { "broken", "" };

            res = Regex.Match(res, "<div class=\"basicBtn\"[^\"]*\"([^\"]*)").Groups[1].Value;

            if (res == "javascript:void(0);") // redirect
                return catchLink(url, tempDir);

            link = new Uri("http://www.filefactory.com" + res);
            conn = Func.initSock(link);
            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery
                + " HTTP/1.1\r\nHost: " + link.Host + "\r\nUser-Agent: -\r\nConnection: Close\r\n\r\n"));
            res = "";
            buff = new byte[conn.ReceiveBufferSize];
            while ((r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0 &&
                !res.Contains("<input class=\"download\" value=\"Download the file\" type=\"submit\"/>"))
                    res += Encoding.ASCII.GetString(buff, 0, r);
            conn.Close();

            res = Regex.Match(res, "\\+\"([^\"]*v=101)\"").Groups[1].Value;

            link = new Uri("http://www.filefactory.com/file/getLink.js?key=" + res);
            conn = Func.initSock(link);
            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery
                + " HTTP/1.1\r\nHost: " + link.Host + "\r\nUser-Agent: -\r\nConnection: Close\r\n\r\n"));
            res = "";
            buff = new byte[conn.ReceiveBufferSize];
            while ((r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0
                && !res.Contains("<input class=\"download\" value=\"Download the file\" type=\"submit\"/>"))
                res += Encoding.ASCII.GetString(buff, 0, r);
            conn.Close();

            res = Regex.Match(res, "var.*\\(\\);", RegexOptions.Singleline).Value;

            res = Utilities.javascriptEvaluate(res).ToString();
            return new string[] { res, "", "30" };
        }

        public bool isValid(string url)
        {
            Uri link = new Uri(url);
            Socket conn = Func.initSock(link);
            conn.Send(Encoding.ASCII.GetBytes("GET " + link.PathAndQuery
                + " HTTP/1.1\r\nHost: " + link.Host + "\r\nUser-Agent: -\r\nConnection: Close\r\n\r\n"));
            string res = "";
            byte[] buff = new byte[conn.ReceiveBufferSize];
            int r;
            while ((r = conn.Receive(buff, buff.Length, SocketFlags.None)) > 0 &&
                !res.Contains("<input class=\"download\" value=\"Download the file\" type=\"submit\"/>"))
                res += Encoding.ASCII.GetString(buff, 0, r);
            conn.Close();

            if (res.Contains("<strong>Sorry, this file is no longer available."))
                return false;
            return true;
        }

        public bool canResume { get { return false; } }

        public Type captchaCatcher { set { } }

        public Socket resume(long downloaded, string url, string tempDir)
        {
            return null;
        }
    }
}
