using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Megaupload_Downloader.Properties;
using Xunit;

// The downloader keeps its state in statics (Settings, Program): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// An HTTP/1.1 server on 127.0.0.1 for the tests: each request goes to the handler, which gives
/// the whole response; the connection is closed after it.
/// </summary>
public class LocalServer : IDisposable
{
    public class Request
    {
        public string Method, Path, Head, Body;
        public string Header(string name) => Regex.Match(Head, "\r\n" + name + ": *([^\r]*)", RegexOptions.IgnoreCase).Groups[1].Value;
    }

    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly Func<Request, byte[]> handler;
    public readonly List<Request> Requests = new List<Request>();
    /// <summary>When set, each response goes in two writes 200 ms apart, the first of this many bytes.</summary>
    public int SplitAt;
    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
    public string Url => "http://127.0.0.1:" + Port;

    public LocalServer(Func<Request, byte[]> handler)
    {
        this.handler = handler;
        listener.Start();
        new Thread(() => { try { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } } catch { } }) { IsBackground = true }.Start();
    }

    void Serve(TcpClient client)
    {
        try
        {
            using (client)
            {
                var s = client.GetStream();
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) { int b = s.ReadByte(); if (b < 0) return; head.Append((char)b); }
                var r = new Request { Head = head.ToString() };
                var first = r.Head.Split(' ');
                r.Method = first[0]; r.Path = first[1];
                int length; int.TryParse(r.Header("Content-Length"), out length);
                var body = new byte[length];
                for (int read = 0; read < length;) read += s.Read(body, read, length - read);
                r.Body = Encoding.ASCII.GetString(body);
                lock (Requests) Requests.Add(r);
                var response = handler(r);
                int split = SplitAt > 0 ? Math.Min(SplitAt, response.Length) : response.Length;
                s.Write(response, 0, split);
                if (split < response.Length) { Thread.Sleep(200); s.Write(response, split, response.Length - split); }
            }
        }
        catch { }
    }

    public static byte[] Page(string html, string status = "200 OK", string headers = "") =>
        Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/html\r\n" + headers + "Content-Length: " + html.Length + "\r\n\r\n" + html);

    /// <summary>A file, honouring "Range: bytes=N-" with a 206.</summary>
    public static byte[] File(Request r, byte[] content)
    {
        var range = Regex.Match(r.Head, "\r\nRange: *bytes=([0-9]+)-", RegexOptions.IgnoreCase);
        int from = range.Success ? int.Parse(range.Groups[1].Value) : 0;
        var head = Encoding.ASCII.GetBytes((range.Success ? "HTTP/1.1 206 Partial Content\r\nContent-Range: bytes " + from + "-" + (content.Length - 1) + "/" + content.Length : "HTTP/1.1 200 OK")
            + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + (content.Length - from) + "\r\n\r\n");
        var all = new byte[head.Length + content.Length - from];
        head.CopyTo(all, 0);
        Array.Copy(content, from, all, head.Length, content.Length - from);
        return all;
    }

    public void Dispose() => listener.Stop();
}

public static class Ui
{
    /// <summary>Runs the message loop until the condition holds; false on timeout.</summary>
    public static bool Pump(Func<bool> until, int ms = 15000)
    {
        var end = DateTime.Now.AddMilliseconds(ms);
        while (!until())
        {
            if (DateTime.Now > end) return false;
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    /// <summary>Fresh download and temp folders and the settings a test run starts from.</summary>
    public static string FreshFolders()
    {
        var root = Path.Combine(Path.GetTempPath(), "mdtest" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(root + "down");
        Directory.CreateDirectory(root + "temp");
        Settings.Default.Reset();
        Settings.Default.downDir = root + "down" + Path.DirectorySeparatorChar;
        Settings.Default.tempDir = root + "temp" + Path.DirectorySeparatorChar;
        Settings.Default.currentDownFile = root + "list.dat";
        Settings.Default.askClose = false;
        Settings.Default.askDelete = false;
        Settings.Default.checkOnAdd = false;
        return root;
    }
}
