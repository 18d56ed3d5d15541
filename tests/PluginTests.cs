using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Megaupload_Downloader;
using Megaupload_Downloader.Properties;
using Xunit;

public class PluginTests
{
    static readonly byte[] content = Enumerable.Range(0, 5000).Select(i => (byte)(i * 3)).ToArray();
    static readonly string[] servers = { "www.youtube.com", "depositfiles.com", "www.filefactory.com", "www.4shared.com", "www.sendspace.com", "www.soundsnap.com", "uploading.com" };

    static DwnPlugin P(string server)
    {
        if (Program.downloadCatchers.Count == 0)
            Program.loadPlugins();
        return (DwnPlugin)Program.downloadCatchers[server];
    }

    /// <summary>Youtube's host: /watch offers each quality, /gone is a 303, videoplayback redirects to
    /// /v/..., the video.</summary>
    static LocalServer Youtube(string title = "Clip &amp; Co")
    {
        LocalServer s = null;
        return s = new LocalServer(r => r.Path.StartsWith("/watch") ? LocalServer.Page("<title>YouTube - " + title + "</title><script>var swfConfig = {\"fmt_url_map\": \""
                + string.Join(",", new[] { "37", "22", "35", "18", "5" }.Select(i => i + "|" + s.Url.Replace("/", "\\/") + "\\/videoplayback?itag=" + i + "\\u0026id=7"))
                + "\", \"fmt_list\": \"37\\/1920x1080\\/9\\/0\\/115,22\\/1280x720\\/9\\/0\\/115,35\\/854x480\\/9\\/0\\/115,18\\/640x360\\/9\\/0\\/115,5\\/320x240\\/7\\/0\\/0\"};\nyt.flash.update(swfConfig, false);</script>")
            : r.Path == "/gone" ? LocalServer.Page("", "303 See Other", "Location: /\r\n")
            : r.Path.StartsWith("/videoplayback") ? LocalServer.Page("", "302 Found", "Location: /v" + r.Path + "\r\n")
            : r.Path.StartsWith("/v/") ? LocalServer.File(r, content) : LocalServer.Page("", "204 No Content"));
    }

    static void Resumes(DwnPlugin p, LocalServer s, string url)
    {
        Assert.True(p.canResume);
        using (var sock = p.resume(100, url, ""))
        {
            var b = new byte[12];
            Assert.Equal("HTTP/1.1 206", Encoding.ASCII.GetString(b, 0, sock.Receive(b)));
        }
        Assert.Contains(s.Requests, r => r.Header("Range") == "bytes=100-");
    }

    /// <summary>4shared's catchLink asks for its second page on the same connection: this server keeps it open.</summary>
    static TcpListener KeepAlive(Func<string, string> answer)
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        new Thread(() => { try { while (true) { var c = l.AcceptTcpClient(); new Thread(() => { try { var s = c.GetStream();
            for (var h = ""; ; h = "") {
                while (!h.EndsWith("\r\n\r\n")) { int b = s.ReadByte(); if (b < 0) return; h += (char)b; }
                var a = Encoding.UTF8.GetBytes(answer(h)); s.Write(a, 0, a.Length);
            } } catch { } }) { IsBackground = true }.Start(); } } catch { } }) { IsBackground = true }.Start();
        return l;
    }

    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => All(x).Concat(new[] { x }));

    [Fact]
    public void PluginsResolveCheckAndResumeLinksOnTheirPages()
    {
        var yt = P("www.youtube.com");
        using (var s = Youtube())
        {
            var link = yt.catchLink(s.Url + "/watch?v=1", ""); // the quality set in the options
            Assert.Equal(new[] { "", "", "Clip & Co.flv" }, link.Skip(1));
            Assert.Matches("^" + s.Url + "/v/videoplayback\\?itag=(37|22|35|18|5)&id=7$", link[0]);
            Assert.Contains(s.Requests, r => r.Path == link[0].Substring(s.Url.Length + 2).Replace("videoplayback", "generate_204"));
            Assert.Equal("broken", yt.catchLink(s.Url + "/gone", "")[0]);
            Assert.True(yt.isValid(s.Url + "/watch?v=1"));
            Assert.False(yt.isValid(s.Url + "/gone"));
            Assert.Equal("", yt.catchLink(s.Url + "/none", "")[0]); // a page that offers no video
            Assert.All(s.Requests, r => Assert.Contains("\r\nConnection: Close\r\n", r.Head));
            Assert.Null(yt.resume(100, s.Url + "/gone", ""));
            Resumes(yt, s, s.Url + "/watch?v=1");
        }

        var ss = P("www.sendspace.com");
        LocalServer sp = null;
        using (sp = new LocalServer(r => r.Path == "/file/abc" ? LocalServer.Page("<a id=\"downlink\" class=\"mango\" href=\"" + sp.Url + "/dl/abc/song.mp3\">")
            : r.Path == "/file/tls" ? LocalServer.Page("<a id=\"downlink\" class=\"mango\" href=\"" + sp.Url + "/dl/tls\">")
            : r.Path == "/dl/tls" ? LocalServer.Page("", "302 Found", "Location: https://127.0.0.1/f/song.mp3\r\n")
            : r.Path.StartsWith("/dl/") ? LocalServer.Page("", "302 Found", "Location: " + sp.Url + "/f/song.mp3\r\n")
            : r.Path == "/f/song.mp3" ? LocalServer.File(r, content) : LocalServer.Page("<span>Sorry, the file you requested is not available.</span>")))
        {
            Assert.Equal(new[] { sp.Url + "/f/song.mp3", "" }, ss.catchLink(sp.Url + "/file/abc", ""));
            Assert.Contains(sp.Requests, r => r.Method == "POST" && r.Body == "download=%C2%A0REGULAR+DOWNLOAD%C2%A0");
            Assert.Equal("broken", ss.catchLink(sp.Url + "/file/gone", "")[0]);
            Assert.True(ss.isValid(sp.Url + "/file/abc"));
            Assert.False(ss.isValid(sp.Url + "/file/gone"));
            Assert.Equal("https://127.0.0.1/f/song.mp3", ss.catchLink(sp.Url + "/file/tls", "")[0]);
            Assert.All(sp.Requests, r => Assert.Contains("\r\nConnection: Close\r\n", r.Head));
            Assert.Null(ss.resume(100, sp.Url + "/file/gone", ""));
            Resumes(ss, sp, sp.Url + "/file/abc");
        }

        // 4shared: the first answer sets the cookie that the /get/ page wants; the check reads the Italian page.
        var fs = P("www.4shared.com");
        var ka = KeepAlive(h => "HTTP/1.1 200 OK\r\n" + (h.Contains("4langcookie=it") ? "\r\n<body>" + (h.Contains("gone") ? "Il link al file che hai richiesto non è valido." : "") + "</body>"
            : h.StartsWith("GET /file/") ? "Set-Cookie: dlcheck=1; path=/\r\nContent-Length: 0\r\n\r\n"
            : "\r\n" + (h.Contains("Cookie: dlcheck=1") && !h.Contains("gone") ? "<div style=\"display:none;\" id='divDLStart'>\n Get <a href='http://127.0.0.1/d/song.mp3?id=5'>" : "") + "<div class=\"wait_circle\">"));
        try
        {
            string u = "http://127.0.0.1:" + ((IPEndPoint)ka.LocalEndpoint).Port + "/file/";
            Assert.Equal(new[] { "http://127.0.0.1/d/song.mp3?id=5", "", "20", "song.mp3" }, fs.catchLink(u + "abc/song.html", ""));
            Assert.Equal("broken", fs.catchLink(u + "gone/song.html", "")[0]);
            Assert.True(fs.isValid(u + "abc/song.html"));
            Assert.False(fs.isValid(u + "gone/song.html"));
        }
        finally { ka.Stop(); }

        // The others leave for their own host on success: here only the check and a removed file.
        var gone = new Dictionary<string, string> {
            ["depositfiles.com"] = "Such file does not exist or it has been removed for infringement of copyrights.",
            ["www.filefactory.com"] = "<strong>Sorry, this file is no longer available.</strong>",
            ["www.soundsnap.com"] = "<p>Sorry, unable to find that page. You might find the sound by searching.</p>",
            ["uploading.com"] = "<h2>File not found</h2>" };
        using (var s = new LocalServer(r => LocalServer.Page(r.Path.EndsWith("/gone") ? gone[r.Path.Split('/')[1]]
            : "<button type=\"button\" onclick=\"if(typeof(gospunk) == 'function') gospunk();$('!downloadform').submit();\">Download</button></body>")))
        {
            foreach (var g in gone)
            {
                var p = P(g.Key);
                Assert.True(p.isValid(s.Url + "/" + g.Key + "/ok"));
                Assert.False(p.isValid(s.Url + "/" + g.Key + "/gone"));
                Assert.Equal("broken", p.catchLink(s.Url + "/" + g.Key + "/gone", "")[0], ignoreCase: true); // Uploading says BROKEN
            }
            Assert.Null(P("depositfiles.com").resume(100, s.Url + "/depositfiles.com/gone", ""));
            foreach (var c in new[] { "Fileqube", "Livevideo" }) // a page without their link
                Assert.Equal("broken", ((string[])P("www.youtube.com").GetType().Assembly.GetType("BasePlugin." + c).GetMethod("catchLink").Invoke(null, new object[] { s.Url + "/x", "" }))[0]);
            // Each asks the server to close, so reading to the end doesn't wait on a kept-alive connection.
            Assert.All(s.Requests, r => Assert.Contains("\r\nConnection: Close\r\n", r.Head));
        }
    }

    [Fact]
    public void DownloadGoesThroughThePluginOfItsHost()
    {
        Ui.FreshFolders();
        using (var s = Youtube())
        using (var owner = new Form())
        {
            owner.CreateControl();
            var handle = owner.Handle;
            Program.downloadCatchers["127.0.0.1"] = P("www.youtube.com");
            try
            {
                var d = new Download(s.Url + "/watch?v=1", owner);
                d.startDownloadAsync();
                Assert.True(Ui.Pump(() => d.State == Download.Stato.Complete));
                Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "Clip & Co.flv"));
                // A link the plugin finds removed ends broken, and that is no error.
                var gone = new Download(s.Url + "/gone", owner);
                gone.startDownload();
                Assert.Equal(Download.Stato.Broken, gone.State);
                Assert.Equal(0, gone.Error);
                // A half-done download that the plugin can't resume asks its own address for the rest.
                File.WriteAllBytes(Settings.Default.tempDir + "half.mdtmp", new byte[10]);
                var half = new Download(s.Url + "/gone", owner) { TempName = "half.mdtmp", State = Download.Stato.Paused };
                half.resumeDownload();
                Assert.True(Ui.Pump(() => half.State == Download.Stato.Stopped && s.Requests.Any(r => r.Path == "/gone" && r.Header("Range") == "bytes=10-"), 5000));
                // The name the page gives stays in the download folder.
                using (var named = Youtube("../Clip"))
                {
                    var d2 = new Download(named.Url + "/watch?v=1", owner);
                    d2.startDownloadAsync();
                    Assert.True(Ui.Pump(() => d2.State == Download.Stato.Complete));
                    Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + ".._Clip.flv"));
                }
            }
            finally { Program.downloadCatchers.Remove("127.0.0.1"); }

            // While a download waits, the state text shows its plugin's countdown.
            var up = (AsyncStateReporter)P("uploading.com");
            var w = new Download("http://uploading.com/files/abc/", owner) { State = Download.Stato.Waiting };
            up.State = "42";
            try { Assert.Contains("(42)", w.getStateString()); }
            finally { up.State = null; }
        }
    }

    [Fact]
    public void ImportOffersThePluginServersAndTakesTheLinksOfTheCheckedOnesFromAPage()
    {
        P("www.youtube.com");
        var keys = Program.downloadCatchers.Keys.ToArray();
        Assert.Superset(new HashSet<string>(servers), new HashSet<string>(keys));
        using (var import = new Import(keys))
        {
            var list = (CheckedListBox)typeof(Import).GetField("servers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(import);
            Assert.Equal(keys, list.CheckedItems.Cast<string>());
            list.SetItemChecked(list.Items.IndexOf("www.sendspace.com"), false);
            using (var page = new LocalServer(r => LocalServer.Page("see http://www.sendspace.com/file/x1 and http://www.youtube.com/watch?v=ab9 too")))
                import.ImportFromText(import.getPage(page.Url + "/links.html"));
            Assert.Equal(new[] { "http://www.youtube.com/watch?v=ab9" }, import.ReturnVal);
        }
    }

    [Fact]
    public void OptionsSetTheYoutubeQualityThatCatchLinkPicks()
    {
        var yt = P("www.youtube.com");
        var xml = new XmlDocument();
        xml.LoadXml(Resources.prototype);
        using (var options = new Options(xml))
        {
            var g = All(options).OfType<Options.Group>().Single(x => x.Text == "Youtube");
            var before = Options.GetGroupOptions(g);
            try
            {
                All(g).OfType<ComboBox>().Single(c => c.Name == "Quality").SelectedItem = "240p";
                options.Save();
                using (var s = Youtube())
                    Assert.Equal(s.Url + "/v/videoplayback?itag=5&id=7", yt.catchLink(s.Url + "/watch?v=1", "")[0]);
            }
            finally { ((OptionType)yt).setOptions(before); }
        }
    }

    [Fact]
    public void FilefactoryScriptCutFromItsPageEvaluatesToTheLink()
    {
        var utilities = P("www.filefactory.com").GetType().Assembly.GetType("BasePlugin.Utilities");
        var page = "<script>var a = 'http://127.0.0.1/d';\nvar f = function() { return a + 'l/' + ['abc', 'name.zip'].join('/'); };\nf();</script>";
        var js = System.Text.RegularExpressions.Regex.Match(page, "var.*\\(\\);", System.Text.RegularExpressions.RegexOptions.Singleline).Value; // catchLink's cut
        Assert.Equal("http://127.0.0.1/dl/abc/name.zip", utilities.GetMethod("javascriptEvaluate").Invoke(null, new object[] { js }).ToString());
    }
}
