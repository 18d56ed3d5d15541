/*
 * Downloads an update over a raw socket on a background thread and then runs it. ShowDialog starts
 * the work from the form's Load event, passing the URL and the target path appPath +
 * "updater.exe". syncUpdate runs through the delegate's BeginInvoke and touches controls only
 * through Invoke; any exception it throws is shown and closes the form. When the download finishes
 * it sets updateClosing on the main form, starts the saved file and closes itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Megaupload_Downloader.Properties;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;

namespace Megaupload_Downloader
{
	public partial class Updater : Controls.MDForm
	{

		IAsyncResult asRes;
		argumentedHandler del;

		public Updater() {
			InitializeComponent();
			Icon = Resources.updaterIco;
			label1.Text = Program.Lang["downloadingUpdate"];

		}

		internal static void ShowDialog(string p) {
			Updater up = new Updater();
			up.Load += delegate { up.asyncUpdate(new string[] { p,Program.appPath +"updater.exe"}); };
			up.ShowDialog();

		}
		void asyncUpdate(string[] p) {
			del = new argumentedHandler(syncUpdate);
			// EndInvoke rethrows whatever syncUpdate threw, which brings failures to the UI thread
			// here.
			asRes = del.BeginInvoke(p, delegate(IAsyncResult ar) {
				try { del.EndInvoke(ar); }
				catch (Exception ex) { Invoke(new genericHandler(delegate() { Func.Alert(ex.Message); Close(); })); }
			}, null);
		}

		void syncUpdate(object p2) {
			string[] p = (string[])p2;
			Uri urlDl = new Uri(p[0]);

			Socket srvSck = Func.initSock(urlDl);

			srvSck.Send(Encoding.ASCII.GetBytes("GET " + urlDl.PathAndQuery + " HTTP/1.1\r\nHost: " + urlDl.Host + "\r\nUser-Agent: -\r\nKeep-Alive: 300\r\nConnection: Keep-Alive\r\n\r\n"));
			string header = "";
			byte[] data = new byte[srvSck.ReceiveBufferSize];
			int r = 0;
			while (!header.Contains("\r\n\r\n") && (r = srvSck.Receive(data, data.Length, SocketFlags.None)) > 0)
				header += Encoding.ASCII.GetString(data, 0, r);
			int headerEnd = header.IndexOf("\r\n\r\n");
			if (headerEnd < 0)
				throw new Exception("Invalid server response");
			// The body starts in the last piece read, after the header's end.
			int iPos = r - (header.Length - headerEnd - 4);
			header = header.Remove(headerEnd);
			FileStream fw = File.Create(p[1]);
			fw.Write(data, iPos, r - iPos);
			int length;
			// A missing Content-Length leaves length at 0, meaning the size is unknown.
			if (!int.TryParse(Regex.Match(header, @"\r\ncontent-length: ([0-9]*)", RegexOptions.IgnoreCase).Groups[1].Value, out length))
				length = 0;
			Invoke(new genericHandler(delegate() {
				progr.Maximum = length;
				progr.Step = 1;
			}));
			int ticks = Environment.TickCount;
			genericHandler gh = null;
			while ((r = srvSck.Receive(data, data.Length, SocketFlags.None)) > 0) {
				fw.Write(data, 0, r);
				if (gh == null)	//istanzia solo una volta invece che a ogni cilco, per mantenerle le variabili esterne
					gh = delegate() {
						progr.Value = (int)Math.Min(fw.Length, progr.Maximum);
						infos.Text = Func.getByteFormat((long)(fw.Length / ((Environment.TickCount - ticks) / 1000.0)))
							 + " /s - " + (length > 0 ? (fw.Length * 100) / length : 0).ToString() + "%[" + Func.getByteFormat(fw.Length) + "/" + Func.getByteFormat(length) + "]";
					};
				Invoke(gh);
				// Keep-Alive was requested, so the server may not close. With a known length, stop
				// once it is reached; otherwise stop when the socket is readable but has nothing
				// available, which is how a closed connection shows. Poll takes microseconds,
				// hence ReceiveTimeout * 1000.
				if (fw.Length >= length && length != 0 || (length == 0 && srvSck.Poll(srvSck.ReceiveTimeout * 1000, SelectMode.SelectRead) && srvSck.Available == 0))
					break;

			}
			MegauploadDownloader m = (MegauploadDownloader)Control.FromHandle(Program.mainFormHandle);
			m.updateClosing = true;
			fw.Close();
			srvSck.Close();
			Process.Start(Program.appPath + "updater.exe");
			Invoke(new genericHandler(Close));
		}
	}
}
