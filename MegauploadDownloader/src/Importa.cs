/*
 * Collects links from a fetched web page or a local file, keeping only http URLs whose host is a
 * checked server, and adds them without duplicates to ReturnVal. The static ShowDialog runs the
 * form modally and returns ReturnVal as it stands on close. Both import buttons pass their text to
 * ImportFromText, so repeated imports add to the same list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.IO;
using Megaupload_Downloader.Properties;

namespace Megaupload_Downloader
{
	public partial class Import : Controls.MDForm
	{
		private int count;

		public string[] ReturnVal = new string[] { };
		/// <summary>
		/// Every supplied server starts checked, so an untouched list searches for all of them.
		/// </summary>
		public Import(string[] _servers) {
			InitializeComponent();
			Lang l = Program.Lang;
			Text = l["Import"] + "..";
			ServerLabel.Text = l["ServersToImport"];
			FromFileGroup.Text = l["FromFile"];
			FromUrlGroup.Text = l["FromURL"];
			fileImport.Text = urlImport.Text = l["Import"];
			browse.Text = l["Browse"];
			button4.Text = l["Close"];

			servers.Items.AddRange(_servers);
			for (int i = 0; i < servers.Items.Count; i++)
				servers.SetItemChecked(i, true);
		}
		/// <summary>
		/// ReturnVal is a plain field, so it can still be read after Dispose.
		/// </summary>
		public static string[] ShowDialog(string[] servers) {
			Import i = new Import(servers);
			i.ShowDialog();
			i.Dispose();
			return i.ReturnVal;

		}

		/// <summary>
		/// count is the running total, not this call's new links: with two links held and a text
		/// giving one new and one repeated link, it becomes 3. When it is 0 the label is left
		/// unchanged.
		/// </summary>
		public void ImportFromText(string toImport) {
			List<string> added = new List<string>(ReturnVal);
			foreach (string s in servers.CheckedItems) {
				MatchCollection mc = Regex.Matches(toImport, @"http\://" + s + @"/[0-9a-zA-Z!\*'\(\);\:@&=\+\$\,/\?%#\[\]]+");
				foreach (Match m in mc)
					if (!added.Contains(m.Value))
						added.Add(m.Value);
			}
			count = added.Count;
			if (count > 0)
				importCount.Text = count == 1 ? Program.Lang["SingleLinkFound"] : count.ToString() + Program.Lang["LinksFound"];
			ReturnVal = added.ToArray();
		}

		/// <summary>
		/// Sends a raw HTTP/1.1 GET asking the server to close, reads until Receive returns 0, then
		/// returns everything from the blank line after the headers, that blank line included.
		/// </summary>
		public string getPage(string indirizzo) {

			Uri urlIndir = new Uri(indirizzo);
			Socket srvSck = Func.initSock(urlIndir);
			srvSck.Send(Encoding.ASCII.GetBytes("GET " + urlIndir.PathAndQuery + " HTTP/1.1\r\nHost: " + urlIndir.Host + "\r\nUser-Agent: -" + "\r\nConnection: Close\r\n\r\n"));
			string s = "";
			byte[] data = new byte[srvSck.ReceiveBufferSize];
			int R;
			while ((R = srvSck.Receive(data, data.Length, SocketFlags.None)) > 0) {
				s += Encoding.ASCII.GetString(data, 0, R);
				Application.DoEvents();
			}
			srvSck.Close();
			return s.Substring(s.IndexOf("\r\n\r\n"));
		}

		private void closeClick(object sender, EventArgs e) {
			Close();
		}

		private void urlImportClick(object sender, EventArgs e) {
			try {
				ImportFromText(getPage(urlTB.Text.Trim()));
			} catch (Exception ex) { Func.Alert(ex.Message); }
		}

		private void fileImportClick(object sender, EventArgs e) {
			try {
				ImportFromText(File.ReadAllText(FileTb.Text));
			} catch (Exception ex) { Func.Alert(ex.Message); }
		}

		private void browseClick(object sender, EventArgs e) {
			_browse(FileTb, null);
		}

		/// <summary>
		/// Serves both the Browse button and clicks on the read-only FileTb. A cancelled dialog
		/// leaves FileName empty, so the previous path stays.
		/// </summary>
		private void _browse(object sender, EventArgs e) {
			TextBox i = (TextBox)sender;
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.FileName = "";
			ofd.Filter = Program.Lang["AllFiles"] + "|*.*";
			ofd.ShowDialog();
			if (ofd.FileName != "")
				i.Text = ofd.FileName;
		}
	}
}
