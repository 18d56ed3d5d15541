using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Megaupload_Downloader;
using Megaupload_Downloader.Properties;
using Microsoft.Win32;
using Xunit;

public class BackupTests
{
    const string Section = "Megaupload_Downloader.Properties.Settings", Key = @"SOFTWARE\garbemex\Megaupload Downloader";
    const string Values = "<setting name=\"lang\" serializeAs=\"String\"><value>English</value></setting>"
        + "<setting name=\"askClose\" serializeAs=\"String\"><value>False</value></setting>"
        + "<setting name=\"retryWait\" serializeAs=\"String\"><value>7</value></setting>";
    static readonly string recovery = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\opRecovery\\";
    static readonly Type util = Assembly.Load("OptionsRestoreUtil").GetType("OptionsRestoreUtil.Program");
    static readonly string dir = Program.appPath;
    static string Call(string name, params object[] a) => (string)util.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, a);

    /// <summary>The user.config path 005's Main computes for the exe in dir, by its own methods.</summary>
    static string ConfigPath(string dir)
    {
        var asm = Assembly.LoadFile(dir + "Megaupload Downloader.exe");
        string company = Call("Validate", asm.GetCustomAttribute<AssemblyCompanyAttribute>().Company.Trim(), true);
        string app = Call("Validate", "Megaupload Downloader.exe", true) + Call("GetTypeAndHashSuffix", asm.Evidence, dir.ToLower(CultureInfo.InvariantCulture));
        string rel = Call("CombineIfValid", Call("CombineIfValid", company, app), Call("Validate", asm.GetName().Version.ToString().Trim(), false));
        return Call("CombineIfValid", Call("CombineIfValid", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), rel), "user.config");
    }

    [Fact]
    public void BackupWritesEachSettingsSection()
    {
        string config = ConfigPath(dir), made = Path.GetDirectoryName(config);
        Assert.False(File.Exists(config));
        while (!Directory.Exists(Path.GetDirectoryName(made))) made = Path.GetDirectoryName(made);
        bool hadCompany = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\garbemex") != null;
        // The plugins folder holds one plugin of the older kind, which has no options to keep.
        string plugins = Path.Combine(Path.GetTempPath(), "mdplugins" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(plugins);
        File.Copy(typeof(OlderPlugin).Assembly.Location, Path.Combine(plugins, "Older.dll"));
        try
        {
            using (var k = Registry.LocalMachine.CreateSubKey(Key))
            {
                k.SetValue("InstDir", dir);
                k.CreateSubKey("plugDir").SetValue("server", plugins);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"userSettings\">"
                + "<section name=\"" + Section + "\" allowExeDefinition=\"MachineToLocalUser\" requirePermission=\"false\" /></sectionGroup></configSections>"
                + "<userSettings><" + Section + ">" + Values + "</" + Section + "></userSettings></configuration>");
            util.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            Assert.Equal("<op>" + Values + "</op>", File.ReadAllText(recovery + Section));
            Assert.Equal("", File.ReadAllText(recovery + OlderPlugin.server));
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(hadCompany ? Key : @"SOFTWARE\garbemex", false);
            if (Directory.Exists(made)) Directory.Delete(made, true);
            if (Directory.Exists(recovery)) Directory.Delete(recovery, true);
            Directory.Delete(plugins, true);
        }
    }

    [Fact]
    public void StartAppliesBackupsOnceAndRemovesThem()
    {
        Ui.FreshFolders();
        Program.loadPlugins();
        var youtube = (OptionType)Program.downloadCatchers["www.youtube.com"];
        string before = youtube.getOptions();
        string wanted = Regex.Replace(before, "checked=\"\\w+\"", "checked=\"false\"").Replace("\"false\">480p", "\"true\">480p");
        // utilityDir as Mono holds a setting that user.config lacks, as at a first start.
        Settings.Default.PropertyValues.Remove("utilityDir");
        Settings.Default.PropertyValues.Add(new SettingsPropertyValue(Settings.Default.Properties["utilityDir"]));
        try
        {
            Directory.CreateDirectory(recovery);
            File.WriteAllText(recovery + Section, "<op>" + Values + "</op>");
            File.WriteAllText(recovery + "www.youtube.com", wanted);
            Func.UpdateOptionsFromBackupFile();
            Assert.Equal("English", Settings.Default.lang);
            Assert.False(Settings.Default.askClose);
            Assert.Equal(7, Settings.Default.retryWait);
            Assert.Equal(wanted, youtube.getOptions());
            Assert.False(Directory.Exists(recovery));
            var saved = new Settings();
            Assert.Equal(("English", "Utility/"), (saved.lang, saved.utilityDir));
        }
        finally
        {
            var xml = new XmlDocument();
            xml.LoadXml(before);
            youtube.setOptions(Options.GetGroupOptions(Options.getGroup(xml.DocumentElement)));
            Settings.Default.Reset();
            foreach (SettingsProperty p in Settings.Default.Properties)
                Settings.Default[p.Name] = Settings.Default[p.Name];
            Settings.Default.Save();
            Ui.FreshFolders();
        }
    }

    [Fact]
    public void ShutdownComesAfterTheLastDownloadEnds()
    {
        Ui.FreshFolders();
        var content = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
        var release = new ManualResetEvent(false);
        var err = new StringWriter();
        var stderr = Console.Error;
        const BindingFlags inst = BindingFlags.NonPublic | BindingFlags.Instance;
        using (var server = new LocalServer(r => { if (r.Path == "/b.bin") release.WaitOne(); return LocalServer.File(r, content); }))
        using (var form = new MegauploadDownloader())
        {
            form.Show();
            Ui.Pump(() => false, 300);
            ((ToolStripMenuItem)typeof(MegauploadDownloader).GetField("spegniIlComputerAlTermineDeiDownloadToolStripMenuItem", inst).GetValue(form)).PerformClick();
            Assert.True(form.ShutDownOnDownloadEnd);
            var list = (Megaupload_Downloader.Controls.ListBox)typeof(MegauploadDownloader).GetField("listControl", inst).GetValue(form);
            Download a = new Download(server.Url + "/a.bin", list), b = new Download(server.Url + "/b.bin", list);
            list.addDownload(ref a);
            list.addDownload(ref b);
            Console.SetError(err);
            try
            {
                list.startSelectedDownload();
                Assert.True(Ui.Pump(() => a.State == Download.Stato.Complete));
                Ui.Pump(() => false, 500);
                Assert.NotEqual(Download.Stato.Complete, b.State);
                Assert.Equal("", err.ToString());
                release.Set();
                Assert.True(Ui.Pump(() => err.ToString().Contains("Win32_OperatingSystem.Win32Shutdown Flags=1 Reserved=0")));
                Assert.Equal(Download.Stato.Complete, b.State);
            }
            finally
            {
                Console.SetError(stderr);
                release.Set();
                form.updateClosing = true;
            }
        }
        Ui.FreshFolders();
    }
}

/// <summary>A plugin of the older kind that 005 backs up: a constant server and static methods.</summary>
public class OlderPlugin
{
    public const string server = "older.example";
    public static string[] catchLink(string url, string tempDir) => null;
    public static void setCaptchaType(Type captcha) { }
    public static string getOptions() => "";
}
