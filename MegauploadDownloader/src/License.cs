using System.Drawing;
using System.Windows.Forms;

namespace Megaupload_Downloader
{
	/// <summary>
	/// The Info dialog: the program's name, version and license.
	/// </summary>
	public class License : Controls.MDForm
	{
		public License()
		{
			Text = Program.Lang["License"];
			ClientSize = new Size(400, 150);
			Label about = new Label();
			about.Location = new Point(10, 34);
			about.Size = new Size(380, 80);
			about.Text = Application.ProductName + "\n" + Program.Lang["Version"] + " " + typeof(Program).Assembly.GetName().Version + "\n\n" + Program.Lang["LicenseText"];
			Button ok = new Button();
			ok.Text = Program.Lang["OK"];
			ok.Location = new Point(315, 118);
			ok.Click += delegate { Close(); };
			Controls.Add(about);
			Controls.Add(ok);
			AcceptButton = ok;
		}
	}
}
