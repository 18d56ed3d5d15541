using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Megaupload_Downloader;
using Megaupload_Downloader.Properties;
using Xunit;

public class DownloadTests
{
    static readonly byte[] content = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();

    [Fact]
    public void DirectLinkEndsAsFileInDownDir()
    {
        string root = Ui.FreshFolders();
        using (var server = new LocalServer(r => LocalServer.File(r, content)))
        using (var owner = new Form())
        {
            owner.CreateControl();
            var handle = owner.Handle;
            var d = new Download(server.Url + "/files/data.bin", owner);
            d.startDownloadAsync();
            Assert.True(Ui.Pump(() => d.State == Download.Stato.Complete));
            Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "data.bin"));
            Assert.Empty(Directory.GetFiles(Settings.Default.tempDir));
        }
    }

    static Form Owner()
    {
        var f = new Form();
        f.CreateControl();
        var handle = f.Handle;
        return f;
    }

    /// <summary>Like LocalServer.File (or with no Content-Length), but sent in 8 KB pieces 50 ms apart (about 2 s for content).</summary>
    static TcpListener SlowServer(byte[] body, bool length = true)
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        new Thread(() => { try { while (true) using (var c = l.AcceptTcpClient()) try {
            var s = c.GetStream(); var head = "";
            while (!head.EndsWith("\r\n\r\n")) { int b = s.ReadByte(); if (b < 0) throw new IOException(); head += (char)b; }
            var r = length ? LocalServer.File(new LocalServer.Request { Head = head }, body) : Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n\r\n").Concat(body).ToArray();
            for (int i = 0; i < r.Length; i += 8192) { s.Write(r, i, Math.Min(8192, r.Length - i)); Thread.Sleep(50); }
        } catch (IOException) { } } catch { } }) { IsBackground = true }.Start();
        return l;
    }

    static string Url(TcpListener l) => "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/files/data.bin";

    [Fact]
    public void PauseHoldsTheDownloadAndResumeCompletesIt()
    {
        Ui.FreshFolders();
        var server = SlowServer(content);
        using (var owner = Owner())
        {
            var d = new Download(Url(server), owner);
            d.startDownloadAsync();
            Assert.True(Ui.Pump(() => d.Downloaded > 0));
            d.pauseDownload();
            Ui.Pump(() => false, 500);
            long held = d.Downloaded;
            Ui.Pump(() => false, 1000);
            Assert.Equal(Download.Stato.Paused, d.State);
            Assert.Equal(held, d.Downloaded);
            Assert.Equal(held, new FileInfo(Settings.Default.tempDir + d.TempName).Length);
            Assert.True(held < content.Length);
            d.resumeDownload();
            Assert.True(Ui.Pump(() => d.State == Download.Stato.Complete));
            Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "data.bin"));
        }
        server.Stop();
    }

    [Fact]
    public void StopEndsAndResetsTheDownload()
    {
        Ui.FreshFolders();
        var server = SlowServer(content);
        using (var owner = Owner())
        {
            var d = new Download(Url(server), owner);
            d.startDownloadAsync();
            Assert.True(Ui.Pump(() => d.Downloaded > 0));
            d.stopDownload();
            Ui.Pump(() => false, 1500);
            Assert.Equal(Download.Stato.Stopped, d.State);
            Assert.Equal("", d.TempName);
            Assert.Equal(0, d.Downloaded);
            Assert.Empty(Directory.GetFiles(Settings.Default.downDir));
        }
        server.Stop();
    }

    [Fact]
    public void RestoredHalfDoneDownloadResumesThroughRange()
    {
        // A server that ignores the range sends the whole file again, which replaces the half.
        foreach (bool ranged in new[] { true, false })
        {
            Ui.FreshFolders();
            File.WriteAllBytes(Settings.Default.tempDir + "half.mdtmp", content.Take(120000).ToArray());
            using (var server = new LocalServer(r => LocalServer.File(ranged ? r : new LocalServer.Request { Head = "\r\n" }, content)))
            using (var owner = Owner())
            {
                // As ListBox restores an unfinished download after a restart.
                var d = new Download(server.Url + "/files/data.bin", owner) { Name = "data.bin", TempName = "half.mdtmp", State = Download.Stato.Paused };
                d.resumeDownload();
                Assert.True(Ui.Pump(() => d.State == Download.Stato.Complete, 8000));
                Assert.Equal("bytes=120000-", server.Requests.Single().Header("Range"));
                Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "data.bin"));
                Assert.Empty(Directory.GetFiles(Settings.Default.tempDir));
            }
        }
    }

    [Fact]
    public void UnfinishedDownloadsOutliveTheCloseAndResumeAfterIt()
    {
        // One row paused and one still running at File > Exit; the next start restores both paused and finishes them.
        Ui.FreshFolders();
        var links = new[] { "a", "b" }.Select(n => Url(SlowServer(content)).Replace("data", n)).ToArray();
        foreach (bool restart in new[] { false, true })
        {
            var form = new MegauploadDownloader();
            form.Show();
            var list = MainWindowTests.Get<Megaupload_Downloader.Controls.ListBox>(form, "listControl");
            if (!restart)
                foreach (var link in links) { var d = new Download(link, list); list.addDownload(ref d); }
            var rows = MainWindowTests.Get<System.Collections.IList>(list, "downloads").Cast<object>().Select(l => MainWindowTests.Get<Download>(l, "down")).ToArray();
            Assert.Equal(links, rows.Select(d => d.BaseUrl));
            Assert.All(rows, d => Assert.Equal(restart ? Download.Stato.Paused : Download.Stato.Stopped, d.State));
            list.startSelectedDownload();
            Assert.True(Ui.Pump(() => rows.All(d => restart ? d.State == Download.Stato.Complete : d.Downloaded > 0)));
            if (!restart)
                rows[0].pauseDownload();
            MainWindowTests.Get<ToolStripMenuItem>(form, "esciToolStripMenuItem").PerformClick();
            Assert.True(Ui.Pump(() => form.IsDisposed));
        }
        Assert.Equal(new[] { "a.bin", "b.bin" }, Directory.GetFiles(Settings.Default.downDir).Select(Path.GetFileName).OrderBy(n => n));
        Assert.All(Directory.GetFiles(Settings.Default.downDir), f => Assert.Equal(content, File.ReadAllBytes(f)));
    }

    [Fact]
    public void BodyWithoutLengthIsReadToItsEndAndALengthPastTwoGigabytesIsKept()
    {
        Ui.FreshFolders();
        var server = SlowServer(content, false);
        using (var owner = Owner())
        {
            var d = new Download(Url(server), owner);
            d.startDownloadAsync();
            Assert.True(Ui.Pump(() => d.State == Download.Stato.Complete));
            Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "data.bin"));
        }
        server.Stop();
        Settings.Default.retryDownload = false;
        using (var big = new LocalServer(r => Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 3000000000\r\n\r\nabc")))
        using (var owner = Owner())
        {
            var d = new Download(big.Url + "/files/big.bin", owner);
            d.startDownloadAsync();
            Assert.True(Ui.Pump(() => d.DownloadLength == 3000000000L, 5000));
            Assert.True(Ui.Pump(() => d.State == Download.Stato.Stopped, 5000)); // the body breaks off
            Ui.Pump(() => false, 500);
        }
    }

    [Fact]
    public void RetryAfterIsWaitedThenTheDownloadCompletes()
    {
        Ui.FreshFolders();
        int calls = 0;
        using (var server = new LocalServer(r => calls++ == 0 ? LocalServer.Page("busy", "503 Service Unavailable", "Retry-After: 2\r\n") : LocalServer.File(r, content)))
        using (var owner = Owner())
        {
            var d = new Download(server.Url + "/files/data.bin", owner);
            var seen = new HashSet<int>();
            d.startDownloadAsync();
            Assert.True(Ui.Pump(() => { if (d.State == Download.Stato.Waiting) seen.Add(d.Waiting); return d.State == Download.Stato.Complete; }, 8000));
            Assert.Subset(seen, new HashSet<int> { 0, 1, 2 });
            Assert.Contains(2, seen);
            Assert.Contains(1, seen);
            Assert.Equal(2, server.Requests.Count);
            Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "data.bin"));
        }
    }

    [Fact]
    public void ErrorsAreRetriedUntilTheDownloadCompletes()
    {
        Ui.FreshFolders();
        Settings.Default.retryWait = 1;
        int calls = 0;
        var full = LocalServer.File(new LocalServer.Request { Head = "\r\n" }, content);
        // The connection closes unanswered, the body breaks off halfway, the resume request goes unanswered, then the rest.
        using (var server = new LocalServer(r => ++calls == 2 ? full.Take(full.Length / 2).ToArray() : calls % 2 == 1 ? new byte[0] : LocalServer.File(r, content)))
        using (var owner = Owner())
        {
            var d = new Download(server.Url + "/files/data.bin", owner);
            d.startDownloadAsync();
            Assert.True(Ui.Pump(() => d.State == Download.Stato.Complete, 8000));
            Assert.Equal(4, server.Requests.Count);
            Assert.Equal("bytes=" + (full.Length / 2 - full.Length + content.Length) + "-", server.Requests[3].Header("Range"));
            Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "data.bin"));
        }
    }

    [Fact]
    public void FileNameDialogNamesTheFile()
    {
        // askName set, then a name with an unusable extension: each time the dialog asks and its name is used.
        foreach (var link in new[] { "/files/data.bin", "/files/data.toolong" })
        {
            Ui.FreshFolders();
            Settings.Default.askName = link.EndsWith(".bin");
            string offered = null;
            var answer = new System.Windows.Forms.Timer { Interval = 50 };
            answer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<FilenameCheck>().FirstOrDefault();
                if (dialog == null) return;
                var names = dialog.Controls.OfType<ComboBox>().Single();
                offered = names.Text;
                names.Text = "chosen.dat";
                dialog.DialogResult = DialogResult.OK;
            };
            using (var server = new LocalServer(r => LocalServer.File(r, content)))
            using (var owner = Owner())
            {
                answer.Start();
                var d = new Download(server.Url + link, owner);
                d.startDownloadAsync();
                Assert.True(Ui.Pump(() => d.State == Download.Stato.Complete, 8000));
                answer.Dispose();
                Assert.Equal(link.Substring(7), offered);
                Assert.Equal("chosen.dat", d.Name);
                Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "chosen.dat"));
            }
        }
    }

    [Fact]
    public void StartWithNothingSelectedRunsTheQueueAndSavesTheList()
    {
        Ui.FreshFolders();
        using (var server = new LocalServer(r => LocalServer.File(r, content)))
        // The list reports completion to the main window, so it sits on one (not shown: under xunit's shadow copy it lacks its texts).
        using (var form = new MegauploadDownloader { updateClosing = true })
        {
            var list = new Megaupload_Downloader.Controls.ListBox();
            form.Controls.Add(list);
            list.CreateControl();
            var links = new[] { "/files/a.bin", "/files/b.bin" }.Select(p => new Download(server.Url + p, list)).ToArray();
            foreach (var d in links) { var x = d; list.addDownload(ref x); }
            list.startSelectedDownload();
            Assert.True(Ui.Pump(() => links.All(d => d.State == Download.Stato.Complete), 8000));
            Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "a.bin"));
            Assert.Equal(content, File.ReadAllBytes(Settings.Default.downDir + "b.bin"));
            var saved = Func.getDownloadEntries();
            Assert.Equal(new[] { server.Url + "/files/a.bin", server.Url + "/files/b.bin" }, saved.Select(e => e.url));
            Assert.All(saved, e => Assert.True(e.complete));
            Assert.Equal(new[] { "a.bin", "b.bin" }, saved.Select(e => e.pointer));
        }
    }
}
