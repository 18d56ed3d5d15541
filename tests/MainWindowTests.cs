using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Megaupload_Downloader;
using Megaupload_Downloader.Properties;
using Xunit;
using DownloadList = Megaupload_Downloader.Controls.ListBox;

public class MainWindowTests : IDisposable
{
    readonly string root = Ui.FreshFolders();
    MegauploadDownloader form;

    public void Dispose()
    {
        if (form != null && !form.IsDisposed) { form.updateClosing = true; form.Close(); form.Dispose(); }
        Settings.Default.Reset();
    }

    internal static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);

    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);

    MegauploadDownloader Open()
    {
        form = new MegauploadDownloader();
        form.Show();
        Ui.Pump(() => form.Visible, 3000);
        Application.DoEvents();
        return form;
    }

    DownloadList List => Get<DownloadList>(form, "listControl");

    string[] Links()
    {
        List.saveDownloadList(root + "out.dwn");
        return File.ReadAllText(root + "out.dwn").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    void Select(params int[] rows)
    {
        var downloads = (System.Collections.IList)Get<object>(List, "downloads");
        for (int i = 0; i < downloads.Count; i++)
            downloads[i].GetType().GetField("selected").SetValue(downloads[i], rows.Contains(i));
        List.GetType().GetField("isSomethingSelected", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(List, rows.Length > 0);
    }

    void Add(params string[] links)
    {
        foreach (var link in links) { var d = new Download(link, List); List.addDownload(ref d); }
    }

    /// <summary>Clicks the button of the message box (or dialog) that shows next.</summary>
    static void Answer(string button, Action open)
    {
        bool answered = false;
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                var b = All(f).OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == button);
                if (b != null && !answered) { answered = true; timer.Stop(); b.PerformClick(); return; }
            }
        };
        timer.Start();
        open();
        timer.Dispose();
        Assert.True(answered, "no dialog with " + button);
    }

    static Control[] All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))).ToArray();

    [Fact]
    public void StartShowsTheSavedListInTheChosenLanguage()
    {
        Settings.Default.lang = "English";
        Func.saveEntries(new[] {
            new Func.DEntry { url = "http://a.example/1.zip", pointer = "1.zip", tpointer = "", complete = true },
            new Func.DEntry { url = "http://a.example/2.zip", pointer = "", tpointer = "" } });
        Open();
        Assert.Equal("Exit", Get<ToolStripMenuItem>(form, "esciToolStripMenuItem").Text);
        Assert.Equal("Add", form.Controls.OfType<Megaupload_Downloader.Controls.AddDownloadBar>().Single().Text);
        Assert.True(form.TrayIcon.Visible);
        Assert.Equal(new[] { "http://a.example/1.zip", "http://a.example/2.zip" }, Links());
        Assert.Equal(new[] { "0", "0.00 byte", "0" }, List.GetInfoString());
    }

    [Fact]
    public void LinksComeFromEveryAddCommand()
    {
        Open();
        // Copied in another program, as from a browser: xclip owns the clipboard.
        Action<string> clip = t =>
        {
            var copy = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xclip", "-selection clipboard") { UseShellExecute = false, RedirectStandardInput = true });
            copy.StandardInput.Write(t);
            copy.StandardInput.Close();
            copy.WaitForExit();
        };
        clip("see http://a.example/1 and http://a.example/2");
        Call(form, "this_OnKeyDown", form, new KeyEventArgs(Keys.Control | Keys.V));
        Assert.Equal(2, List.DownloadCount);
        clip("http://a.example/3");
        Get<ToolStripMenuItem>(form, "incollaLinkToolStripMenuItem").PerformClick();
        clip("http://a.example/4");
        Get<ToolStripButton>(form, "pasteIt").PerformClick();
        clip("http://a.example/5");
        Get<ContextMenuStrip>(List, "unselected").Items[0].PerformClick();
        var drop = new DataObject(DataFormats.StringFormat, "http://a.example/6");
        Call(List, "OnDragDrop", new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        var bar = form.Controls.OfType<Megaupload_Downloader.Controls.AddDownloadBar>().Single();
        All(bar).OfType<TextBox>().Single().Text = "http://a.example/7 http://a.example/1";
        All(bar).OfType<Button>().Single().PerformClick();
        // HTML that this program copied: its offsets count the bytes of the UTF-8 text.
        var html = "<b>città</b> http://a.example/8 <i>più</i>";
        Clipboard.SetData("HTML Format", string.Format("Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\n", 55, 55 + System.Text.Encoding.UTF8.GetByteCount(html)) + html);
        Call(form, "this_OnKeyDown", form, new KeyEventArgs(Keys.Control | Keys.V));
        Assert.Equal(Enumerable.Range(1, 8).Select(i => "http://a.example/" + i), Links());
    }

    [Fact]
    public void ListCommandsMoveCopyAndDeleteTheSelectedRows()
    {
        Open();
        Add("http://a.example/0", "http://a.example/1", "http://a.example/2", "http://a.example/3");
        Select(2);
        Get<ToolStripButton>(form, "topMove").PerformClick();
        Assert.Equal("http://a.example/2", Links()[0]);
        Get<ToolStripButton>(form, "downMove").PerformClick();
        Get<ToolStripButton>(form, "bottomMove").PerformClick();
        Select(1);
        Get<ToolStripButton>(form, "upMove").PerformClick();
        Assert.Equal(new[] { 1, 0, 3, 2 }.Select(i => "http://a.example/" + i), Links());
        Select(0, 3);
        Get<ToolStripMenuItem>(form, "copiaIndirizzoToolStripMenuItem").PerformClick();
        Assert.Equal(Links()[0] + "\n" + Links()[3], Clipboard.GetText());
        Settings.Default.askDelete = true;
        Answer("No", () => Get<ToolStripButton>(form, "deleteIt").PerformClick());
        Assert.Equal(4, List.DownloadCount);
        Answer("Yes", () => Get<ToolStripButton>(form, "deleteIt").PerformClick());
        Assert.Equal(2, List.DownloadCount);
    }

    [Fact]
    public void CloseAsksFirstWhenAskCloseIsSet()
    {
        Open();
        Settings.Default.askClose = true;
        Answer("No", () => form.Close());
        Assert.True(form.Visible);
        Answer("Yes", () => form.Close());
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void TrayOnlyKeepsTheTrayIconThatBringsTheWindowBackAndExits()
    {
        Settings.Default.trayIcon = true;
        Open();
        Assert.True(form.TrayOnly && form.TrayIcon.Visible);
        form.Hide();
        Call(form.TrayIcon, "OnDoubleClick", EventArgs.Empty);
        Assert.True(Ui.Pump(() => form.Visible, 3000));
        form.TrayIcon.ContextMenuStrip.Items[0].PerformClick();
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void OptionsWriteTheSettingsBackAndSwitchTheLanguage()
    {
        Open();
        var xml = new System.Xml.XmlDocument();
        xml.LoadXml(Resources.prototype);
        var options = new Options(xml);
        options.Show();
        All(options).OfType<CheckBox>().Single(c => c.Name == "askClose").Checked = false;
        All(options).OfType<ComboBox>().Single(c => c.Name == "lang").SelectedItem = "English";
        All(options).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
        Assert.False(Settings.Default.askClose);
        Assert.Equal("English", Settings.Default.lang);
        Assert.Equal("Exit", Get<ToolStripMenuItem>(form, "esciToolStripMenuItem").Text);
        Assert.Equal("Paste link", Get<ContextMenuStrip>(List, "unselected").Items[0].Text);
    }

    [Fact]
    public void UpdateCheckOffersANewerVersionAndSaysWhenThereIsNone()
    {
        Open();
        Program.mainFormHandle = form.Handle;
        string version = "9.0.0.0";
        LocalServer server = null;
        // The new file's address answers with half a header.
        using (server = new LocalServer(r => r.Path == "/new.exe" ? System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n") : LocalServer.Page(version + "\n" + server.Url + "/new.exe")))
        {
            Settings.Default.updateUrl = server.Url + "/version.txt";
            var check = Get<ToolStripMenuItem>(form, "controllaAggiornamentiToolStripMenuItem");
            Answer("No", () => { check.PerformClick(); Ui.Pump(() => check.Enabled); });
            version = "1.0.0.0";
            Answer("OK", () => { check.PerformClick(); Ui.Pump(() => check.Enabled); });
            // A fetch that fails is told, and the updater closes; the window stays.
            version = "9.0.0.0";
            Answer("Yes", () => Answer("OK", () => { check.PerformClick(); Ui.Pump(() => check.Enabled); }));
            Assert.Empty(Application.OpenForms.OfType<Updater>());
            Assert.False(form.IsDisposed);
        }
    }

    [Fact]
    public void InfoShowsNameAndVersion()
    {
        Open();
        Get<ToolStripMenuItem>(form, "infoToolStripMenuItem").PerformClick();
        var info = Application.OpenForms.OfType<License>().Single();
        Assert.Contains(All(info).OfType<Label>(), l => l.Text.Contains("Megaupload Downloader") && l.Text.Contains("1.0.0.0"));
        info.Close();
    }

    [Fact]
    public void ClearTempDeletesOnlyTheDownloadTempFiles()
    {
        Open();
        File.WriteAllText(Settings.Default.tempDir + "a.mdtmp", "x");
        File.WriteAllText(Settings.Default.tempDir + "keep.txt", "x");
        Answer("Yes", () => Get<ToolStripMenuItem>(form, "pulisciFileTemporaneiToolStripMenuItem").PerformClick());
        Assert.Equal(new[] { Settings.Default.tempDir + "keep.txt" }, Directory.GetFiles(Settings.Default.tempDir));
    }

    [Fact]
    public void InfoPanelHidesAndComesBack()
    {
        Open();
        Func<bool> hidden = () => Get<bool>(List, "isInfoHidden");
        var scroller = Get<System.Drawing.Rectangle>(List, "scrollerSection");
        var click = new MouseEventArgs(MouseButtons.Left, 1, scroller.X + 5, List.Height / 2, 0);
        Call(List, "OnMouseClick", click);
        Assert.True(Ui.Pump(() => hidden(), 5000));
        scroller = Get<System.Drawing.Rectangle>(List, "scrollerSection");
        Call(List, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, scroller.X + 5, List.Height / 2, 0));
        Assert.True(Ui.Pump(() => !hidden() && Get<System.Drawing.Rectangle>(List, "scrollerSection").X < List.Width - 100, 5000));
        // Dragging the grip 100 px to the left widens the panel to the pointer (less the 20 px strip).
        scroller = Get<System.Drawing.Rectangle>(List, "scrollerSection");
        int width = Settings.Default.infoWidth, y = List.Height / 2;
        Call(List, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, scroller.X + 19, y, 0));
        Call(List, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, scroller.X + 19, y, 0));
        Call(List, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, scroller.X - 81, y, 0));
        Call(List, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, scroller.X - 81, y, 0));
        Assert.Equal(List.Width - (scroller.X - 81) - 20, Settings.Default.infoWidth);
        Assert.Equal(scroller.X - (Settings.Default.infoWidth - width), Get<System.Drawing.Rectangle>(List, "scrollerSection").X);
    }

    [Fact]
    public void CheckLinksValidatesTheListedLinks()
    {
        Open();
        Add("http://a.example/1", "http://a.example/2");
        Get<ToolStripMenuItem>(form, "controllaLiksToolStripMenuItem").PerformClick();
        var downloads = (System.Collections.IList)Get<object>(List, "downloads");
        Assert.True(Ui.Pump(() => downloads.Cast<object>().All(l => ((Download)l.GetType().GetField("down").GetValue(l)).Validated), 5000));
    }

    /// <summary>Types the file name into the file dialog that shows next and confirms it.</summary>
    static void Choose(string file, string button, Action open)
    {
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                var name = All(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                var ok = All(f).OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == button);
                if (name != null && ok != null) { timer.Stop(); name.Text = file; ok.PerformClick(); return; }
            }
        };
        timer.Start();
        open();
        timer.Dispose();
    }

    [Fact]
    public void ExportedListOpensAgain()
    {
        Open();
        Add("http://a.example/1", "http://a.example/2");
        Choose(root + "list.dwn", "Save", () => Get<ToolStripMenuItem>(form, "esportaElencoFileToolStripMenuItem").PerformClick());
        Assert.Equal("http://a.example/1\nhttp://a.example/2\n", File.ReadAllText(root + "list.dwn"));
        form.updateClosing = true; form.Close(); form.Dispose();
        Settings.Default.currentDownFile = root + "other.dat";
        Open();
        Choose(root + "list.dwn", "Open", () => Get<ToolStripMenuItem>(form, "apriElencoFileToolStripMenuItem").PerformClick());
        Assert.Equal(new[] { "http://a.example/1", "http://a.example/2" }, Links());
    }

    [Fact]
    public void UpdateFetchesTheNewFileStartsItAndCloses()
    {
        // The registry tool stands for the new version: without arguments it does nothing.
        var update = File.ReadAllBytes(Program.appPath + "ConsoleApplication1.exe");
        string target = Program.appPath + "updater.exe";
        Program.mainFormHandle = Open().Handle;
        string newFile = null;
        using (var server = new LocalServer(r => r.Path.EndsWith("version.txt") ? LocalServer.Page("9.9.0.0\n" + newFile) : LocalServer.File(r, update)))
        {
            newFile = server.Url + "/new.exe";
            // The header's last line break comes in a second piece.
            server.SplitAt = System.Text.Encoding.ASCII.GetString(LocalServer.File(new LocalServer.Request { Head = "\r\n" }, update)).IndexOf("\r\n\r\n") + 3;
            Settings.Default.updateUrl = server.Url + "/version.txt";
            Answer("Yes", () => { Get<ToolStripMenuItem>(form, "controllaAggiornamentiToolStripMenuItem").PerformClick(); Ui.Pump(() => form.IsDisposed); });
        }
        Assert.Equal(update, File.ReadAllBytes(target));
        Assert.True(form.IsDisposed);
        File.Delete(target);
    }

    [Fact]
    public void SavedSettingsComeBackWhole()
    {
        Settings.Default.Save();
        string file = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
            .GetFiles("user.config", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTime).Last().FullName;
        File.Delete(file);
        Settings.Default.Reload();
        Settings.Default.lang = Settings.Default.tempDir == "Temp/" ? "English" : "";
        Settings.Default.Save();
        Assert.Contains("<value>Temp/</value>", File.ReadAllText(file));
        Assert.Contains("<value>English</value>", File.ReadAllText(file));
    }
}
