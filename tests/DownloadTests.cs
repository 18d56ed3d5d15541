using System.IO;
using System.Linq;
using System.Text;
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
}
