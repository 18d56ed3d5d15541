using System.Drawing;
using System.Windows.Forms;

namespace Megaupload_Downloader
{
	/// <summary>
	/// Asks the user the file name of a download, offering the names at hand to pick or edit.
	/// </summary>
	public class FilenameCheck : Controls.MDForm
	{
		private readonly ComboBox names = new ComboBox();

		private FilenameCheck(string[] choices)
		{
			Text = Program.Lang["FileName"];
			ClientSize = new Size(400, 100);
			names.Location = new Point(10, 36);
			names.Width = 380;
			foreach (string name in choices)
				if (!string.IsNullOrEmpty(name) && !names.Items.Contains(name))
					names.Items.Add(name);
			if (names.Items.Count > 0)
				names.SelectedIndex = 0;
			Button ok = new Button();
			ok.Text = Program.Lang["OK"];
			ok.Location = new Point(315, 68);
			ok.DialogResult = DialogResult.OK;
			Controls.Add(names);
			Controls.Add(ok);
			AcceptButton = ok;
		}

		public static string ShowDialog(Control owner, string name, string urlName)
		{
			return ShowDialog(owner, name, urlName, null);
		}

		public static string ShowDialog(Control owner, string pluginName, string headerName, string urlName)
		{
			using (FilenameCheck dialog = new FilenameCheck(new string[] { pluginName, headerName, urlName }))
			{
				dialog.ShowDialog(owner);
				return Func.GetValidFilename(dialog.names.Text);
			}
		}
	}
}
