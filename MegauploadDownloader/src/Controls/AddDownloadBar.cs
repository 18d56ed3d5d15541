using System;
using System.Windows.Forms;

namespace Megaupload_Downloader.Controls
{
	/// <summary>
	/// A text box for links and an add button that puts each link of the box in the download list.
	/// </summary>
	public class AddDownloadBar : UserControl
	{
		private readonly TextBox links = new TextBox();
		private readonly Button add = new Button();
		private ListBox list;

		public AddDownloadBar()
		{
			add.Dock = DockStyle.Right;
			add.Width = 90;
			links.Dock = DockStyle.Fill;
			Controls.Add(links);
			Controls.Add(add);
			add.Click += delegate { AddLinks(); };
			links.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Enter)
					AddLinks();
			};
		}

		public override string Text
		{
			get { return add.Text; }
			set { add.Text = value; }
		}

		public void SetDownloadList(ListBox downloadList)
		{
			list = downloadList;
		}

		private void AddLinks()
		{
			foreach (string link in Func.getLinks(links.Text))
			{
				Download download = new Download(link, list);
				list.addDownload(ref download);
			}
			links.Text = "";
		}
	}
}
