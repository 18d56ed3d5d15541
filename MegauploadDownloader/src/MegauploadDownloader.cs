using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml;

using System.Drawing;

using System.Diagnostics;
using Megaupload_Downloader.Controls;

namespace Megaupload_Downloader
{	
	public partial class MegauploadDownloader : MDForm
	{
		public bool updateClosing = false;	/// flag for when an update is occurring and the program needs to close, that
		//same flag is evaluated during closing event
		
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct COPYDATASTRUCT
		{
			/// <summary>
			/// Field order and sequential layout follow the Win32 COPYDATASTRUCT, since LParam is
			/// unpacked straight into this struct.
			/// </summary>
			public IntPtr dwData;
			public int cbData;
			/// <summary>
			/// lpData is marshalled as an ANSI, null-terminated string even though the struct is
			/// declared Unicode, so a sender must put single-byte text there.
			/// </summary>
			[MarshalAs(UnmanagedType.LPStr)]public string lpData;
		}
		
		public MegauploadDownloader() : base()
		{
			InitializeComponent();			
			
			// Centres the window on the primary screen's working area; a 1920 px wide area and a
			// 760 px wide form put the left edge at 580.
			Location = new Point((Screen.PrimaryScreen.WorkingArea.Width-Width)/2,
			                     (Screen.PrimaryScreen.WorkingArea.Height-Height)/2);
			
			TrayOnly = Properties.Settings.Default.trayIcon;
			SmallIcon = global::Megaupload_Downloader.Properties.Resources.LOGO_X16;
			
			// Keeps the tray mode, language and clipboard listening in step with settings changed
			// while the program runs.
			Properties.Settings.Default.PropertyChanged += delegate(object sender,System.ComponentModel.PropertyChangedEventArgs e) {
				switch(e.PropertyName)
				{
					case "trayIcon": TrayOnly = Megaupload_Downloader.Properties.Settings.Default.trayIcon;
						break;
					case "lang": loadLangs(); 
						break;
					case "listenToClipboard": ClipboardListener = Megaupload_Downloader.Properties.Settings.Default.listenToClipboard;
						break;
				}
			};

			TrayIcon.Visible = true;
			TrayIcon.MouseClick += delegate(object sender,MouseEventArgs e)
			{
				if(e.Button == MouseButtons.Middle)
				{
					string[] info = listControl.GetInfoString();
					NotifyIcon tray = sender as NotifyIcon;
					// The "Infos" language string must hold at least four '|'-separated parts: a
					// title followed by three labels that pair with the three values from
					// GetInfoString.
					string[] labels = Program.Lang["Infos"].Split('|');
					tray.ShowBalloonTip(1500,labels[0],labels[1]+info[0]+"\r\n"+labels[2]+info[1]+"\r\n"+labels[3]+info[2],ToolTipIcon.Info);
				}
			};

			ClipboardListener = Megaupload_Downloader.Properties.Settings.Default.listenToClipboard;

			loadLangs();

			KeyDown+=new KeyEventHandler(this_OnKeyDown);
			
			controllaLiksToolStripMenuItem.Click+=new EventHandler(delegate(object c,EventArgs d) {
				listControl.checkLinks();
			});

			downloadBar.SetDownloadList(listControl);

			esciToolStripMenuItem.Click+=new EventHandler(delegate(object c,EventArgs d) {
				Close();
			});

			EventHandler pasteCommand = new EventHandler(delegate(object c,EventArgs d){Paste();});

			incollaLinkToolStripMenuItem.Click+=pasteCommand;
			
			copiaIndirizzoToolStripMenuItem.Click+=new EventHandler(delegate(object c,EventArgs d){
				listControl.copyDownloadToClipboard();
			});

			ClipboardDraw+=new EventHandler(ListenClipboard);
			
			// Repaints only the info bar right away through CreateGraphics, without invalidating
			// the whole form.
			listControl.OnInfoUpdate+=new genericHandler(delegate() {using(Graphics g=this.CreateGraphics()) PaintInfoBar(g);});
			
			pasteIt.Click+=pasteCommand;
			
			// This runs after InitializeComponent so every child control exists; controls added
			// later do not get Ctrl+V.
			assignEventRecursivley("KeyDown",this,new KeyEventHandler(this_OnKeyDown));
		}
		
		// intercetta i messaggi di Windows
		[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
		protected override void WndProc(ref Message m)
		{
			WndConstants.WindowsMessages wm = (WndConstants.WindowsMessages)m.Msg;
			switch (wm)
			{
				case WndConstants.WindowsMessages.WM_COPYDATA:	// receive from other instances
					// Only WM_COPYDATA with a WParam of 1280 is read as a link list; any other
					// WM_COPYDATA is dropped here and never reaches base.WndProc.
					if(m.WParam.ToInt32()==1280)
					{
						COPYDATASTRUCT param = (COPYDATASTRUCT) m.GetLParam(typeof(COPYDATASTRUCT));
						AddLinksFromString(param.lpData);
					}
					break;
				case WndConstants.WindowsMessages.WM_WINDOWPOSCHANGED:	//setting window location
					base.WndProc(ref m);
					break;
				default:
					switch (wm)
					{
						case WndConstants.WindowsMessages.MUD_ADDLINKS:     //receive copy string data
							// For this message LParam must point to a BSTR; the text is copied out
							// here, and it can hold many links.
							AddLinksFromString(Marshal.PtrToStringBSTR(m.LParam));
							break;

						default:
							base.WndProc(ref m);
							break;
					}
					break;
			}
		}
		
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// if an update occurred, clean closing
			DialogResult sure = updateClosing || !global::Megaupload_Downloader.Properties.Settings.Default.askClose ? DialogResult.Yes :
				MessageBox.Show(Program.Lang["closeCheck"],Program.Lang["closeCheckCaption"],MessageBoxButtons.YesNo);
			
			// The prompt is skipped during an update close or when askClose is off, and only Yes
			// lets the window close.
			if(sure!=DialogResult.Yes)
				e.Cancel = true;
			
			base.OnClosing(e);
		}

		protected override void OnPaint(PaintEventArgs e)
        {
			base.OnPaint(e);
			PaintInfoBar(e.Graphics);
		}

		/// <summary>
		/// Intercepts the ClipboardDraw event to get a links list from the clipboard and then adding new Downloads
		/// to the DownloadList after a user's check
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListenClipboard(object sender,EventArgs e)
		{
			string clipboard = "";

			if (Clipboard.GetData("HTML Format") != null)
			{
				clipboard = Clipboard.GetData("HTML Format").ToString();
			
				// The HTML clipboard header gives StartHTML and EndHTML offsets in the bytes of the
				// UTF-8 text; with StartHTML:105 and EndHTML:300, 195 bytes from byte 105 are kept.
				// If either field is missing, int.Parse gets an empty group and throws.
				Match m = Regex.Match(clipboard, "StartHTML\\:([0-9]*)(.)*EndHTML\\:([0-9]*)", RegexOptions.IgnoreCase|RegexOptions.Singleline);
				int start = int.Parse(m.Groups[1].Value);
				int end = int.Parse(m.Groups[3].Value);
				clipboard = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(clipboard), start, end - start);
			}
			else if(Clipboard.ContainsText())
				clipboard = Clipboard.GetText();
			else
				return;


			string out_added_links = "";	// string for tooltip usage
			
			int count = listControl.DownloadCount;	//temp count
			
			bool tooLarge = false;	//too much info in tooltip problem
			
			foreach(string link in Func.getLinks(clipboard))
			{
				Download ndw = new Download(link,this);
				listControl.addDownload(ref ndw);
				
				// The tooltip list stops growing once it reaches 150 characters, and links longer
				// than 53 are cut to 50 plus "...", so a 60-character link shows as 53 characters.
				if(out_added_links.Length < 150)
					out_added_links += "\n"+ (link.Length > 53 ? link.Remove(50)+"..." : link);
				else
					tooLarge = true;
			}
			
			// ~count: added links count
			count = listControl.DownloadCount - count;
			
			// Nothing was added: no balloon.
			if (count == 0)
				return;
			
			if(tooLarge)
				out_added_links += "\n[...]";
			else
				out_added_links = out_added_links.TrimEnd('\n');
			
			// showing baloon advice
			if(TrayIcon.Visible && Megaupload_Downloader.Properties.Settings.Default.showMessages)
				TrayIcon.ShowBalloonTip(1500,"Megaupload Downloader",Program.Lang["clipboardFound"].Replace("%a",count.ToString())+out_added_links,ToolTipIcon.Info);
		}
		
		/// <summary>
		/// Adds links from a big "link1\nlink2.."
		/// </summary>
		/// <param name="data">a string</param>
		private void AddLinksFromString(string data)
		{
			foreach (string link in Func.getLinks(data))
			{
				Download ndw = new Download(link,this);
				listControl.addDownload(ref ndw);
			}
		}
		
		/// <summary>
		/// Refresh on the info of links in download list
		/// </summary>
		/// <param name="g">Graphics context of the form, so the painting is customized</param>
		private void PaintInfoBar(Graphics g)
		{
			Rectangle r = new Rectangle(new Point(2,2),TextRenderer.MeasureText("Download attivi: ",Font));
			Bitmap bm = new Bitmap(Width-2,16);	//height of the statusbar
			
			string[] infos = listControl.GetInfoString();
			
			Graphics gr =  Graphics.FromImage(bm);
			
			string[] labels = Program.Lang["Infos"].Split('|');
			
			gr.Clear(BackColor);
			gr.DrawLine(Megaupload_Downloader.Controls.MDRenderer.downline,0,0,bm.Width,0);
			gr.DrawString(labels[1]+infos[0],Font,Brushes.Black,2,2);
			gr.DrawString(labels[2]+infos[1],Font,Brushes.Black,r.Right+40,2);
			
			// Column positions build on each other. If "Download attivi: " measures 90 px, r.Right
			// is 92 and the second column starts at 132; if labels[2] then measures 60 px, r.Right
			// is 192 and the third column starts at 267.
			r.X = r.Right+40;
			r.Width = TextRenderer.MeasureText(labels[2],Font).Width;
			
			// While the update menu item is disabled, an update check is running, and the bar
			// shows that.
			gr.DrawString(labels[3]+infos[2]+(controllaAggiornamentiToolStripMenuItem.Enabled ? "" : "      "+Program.Lang["doingUpdate"]),Font,Brushes.Black,r.Right+75,2);
			
			// The bar is drawn off-screen first and then copied over the bottom 17 pixels of the
			// window in one step.
			g.DrawImage(bm,1,Height-17,bm.Width,bm.Height);
			gr.Dispose();
			bm.Dispose();
		}

		/// <summary>
		/// Calls the languages loading for all the controls
		/// </summary>
		public void loadLangs()
		{
			// Every key used here must exist in the current language; this also runs again
			// whenever the "lang" setting changes.
			Lang l = Program.Lang;
			/// file tab
            fileToolStripMenuItem.Text = l["File"];
            apriElencoFileToolStripMenuItem.Text = l["OpenLinkList"];
            importaLinksToolStripMenuItem.Text = l["ImportLinks"];
            esportaElencoFileToolStripMenuItem.Text = l["ExportLinkList"];
            esciToolStripMenuItem.Text = l["Exit"];
			/// modify tab
			modificaToolStripMenuItem.Text = l["Change"];
			copiaIndirizzoToolStripMenuItem.Text = l["CopyLink"];
			incollaLinkToolStripMenuItem.Text = l["PasteLink"];
			eliminaLinkToolStripMenuItem.Text = l["DeleteLink"];
			/// strumenti tab
			apriCartellaDeiFileScaricatiToolStripMenuItem.Text = l["OpenDownloadFolder"];
            pulisciFileTemporaneiToolStripMenuItem.Text = l["ClearTemp"];
            opzioniToolStripMenuItem.Text = l["Options"];
			/// Info tab
			websiteToolStripMenuItem.Text = l["Website"];
			visitBugPageToolStripMenuItem.Text = l["VisitErrorPage"];
			visitThisProjectsPageToolStripMenuItem.Text = l["VisitProjectPage"];
			reportABugToolStripMenuItem.Text = l["ReportABug"];
			controllaAggiornamentiToolStripMenuItem.Text = l["Updates"];
			infoToolStripMenuItem.Text = l["License"];
			///ButtonsBar
			startIt.Text = l["DownloadStart"];
			pauseIt.Text = l["DownloadPause"];
			stopIt.Text = l["DownloadStop"];
			deleteIt.Text = l["DeleteLink"];
			pasteIt.Text = l["PasteLink"];
			opendDownloadFolder.Text = l["OpenDownloadFolder"];
			topMove.Text = l["moveTop"];
			upMove.Text = l["moveUp"];
			downMove.Text = l["moveDown"];
			bottomMove.Text = l["moveBottom"];
			options.Text = l["Options"];
			downloadBar.Text = l["AddDownload"];
			//Download list and custom controls
			listControl.loadLangs();
		}

		/// <summary>
		/// Generic subiteration for all the controls to assign the specified function to the specified event
		/// </summary>
		/// <param name="name">The event name</param>
		/// <param name="c">The parent container (recursive initialisation)</param>
		/// <param name="handler">The handler to be assigned to the events in other controls</param>
		private void assignEventRecursivley(string name, Control c, Delegate handler)
		{
			// Text boxes are skipped so their own Ctrl+V still pastes text instead of adding
			// downloads.
			if(c is TextBoxBase)	// the pasting operation in a TextBox would be overwritten
				return;
			if(c.GetType().GetEvent(name)!=null)	// is c an event?
				c.GetType().GetEvent(name).AddEventHandler(c,handler);
			foreach(Control cc in c.Controls)	// we recall the subcontrols
				assignEventRecursivley(name,cc,handler);
		}

		#region eventhandlers

		private void this_OnKeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.V && e.Control)
				Paste();
		}
		
		/// <summary>
		/// Reads the clipboard the same way as ListenClipboard, but shows no balloon.
		/// </summary>
		public void Paste()
		{
			string clipboard = "";

			if (Clipboard.GetData("HTML Format") != null)
			{
				clipboard = Clipboard.GetData("HTML Format").ToString();
			
				Match m = Regex.Match(clipboard, "StartHTML\\:([0-9]*)(.)*EndHTML\\:([0-9]*)", RegexOptions.IgnoreCase|RegexOptions.Singleline);
				int start = int.Parse(m.Groups[1].Value);
				int end = int.Parse(m.Groups[3].Value);
				clipboard = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(clipboard), start, end - start);
			}
			else if(Clipboard.ContainsText())
				clipboard = Clipboard.GetText();
			else
				return;
			
			foreach(string link in Func.getLinks(clipboard))
			{
				Download ndw = new Download(link,this);
				listControl.addDownload(ref ndw);
			}
		}
		
		void startIt_Click(object sender, EventArgs e) {
			listControl.startSelectedDownload();
		}
		
		void PauseIt(object sender, EventArgs e) {
			listControl.pauseSelectedDownload();
		}
		
		void stopIt_Click(object sender, EventArgs e) {
			listControl.stopSelectedDownload();
		}

		// this doesnt go in a single event handler because would be a nightmare to do it in two languages
		void websiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://project.example/");
        }

        void infoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            License info = new License();
            info.Show(this);
        }
		
		void apriCartellaDeiFileScaricatiToolStripMenuItem_Click(object sender, EventArgs e)
        {
			Process.Start(Megaupload_Downloader.Properties.Settings.Default.downDir);
		}

        void pulisciFileTemporaneiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Program.Lang["Cleanup"], Program.Lang["CleanupCaption"], MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                Program.clearUpTemps();
        }

        void eliminaLinkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            listControl.deleteSelectedDownload();
		}
		
		void visitBugPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://project.example/tracker/?func=browse");
        }

        void reportABugToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://project.example/tracker/?func=add");
        }

        void opzioniToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XmlDocument XmlProtoType = new XmlDocument();

			// Options is built from the XML prototype resource and shown modally.
			XmlProtoType.LoadXml(Megaupload_Downloader.Properties.Resources.prototype);
			
			Options ops = new Options(XmlProtoType);
			
			ops.ShowDialog();
        }

		void visitThisProjectsPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://project.example/projects/");
        }

		void esportaElencoFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog savedownlist = new SaveFileDialog();
            savedownlist.Filter = Program.Lang["dwnFilter"] +"|*.dwn";
            savedownlist.ShowDialog();
			// FileName stays empty when the dialog is cancelled, so nothing is saved.
			if(savedownlist.FileName!="")
                listControl.saveDownloadList(savedownlist.FileName);
        }

		void apriElencoFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openLinkList = new OpenFileDialog();
            openLinkList.Filter = Program.Lang["dwnFilter"]+"|*.dwn";
            openLinkList.ShowDialog();
            string text = "";
            // A cancelled dialog leaves an empty file name, which fails the File.Exists check.
            if (File.Exists(openLinkList.FileName))
                text = File.ReadAllText(openLinkList.FileName);
            else return;

            foreach (string link in Func.getLinks(text))
            {
                Download ndw = new Download(link,this);
                listControl.addDownload(ref ndw);
            }
        }

        void importaLinksToolStripMenuItem_Click(object sender, EventArgs e)
        {
          	// The keys of Program.downloadCatchers are the choices offered by the import dialog.
          	List<string> s = new List<string>(Program.downloadCatchers.Keys);
          	
            foreach (string link in Import.ShowDialog(s.ToArray()))
            {
                Download ndw = new Download(link,this);
                listControl.addDownload(ref ndw);
            }
        }

        void topMove_Click(object sender, EventArgs e)
        {
            listControl.moveToTopSelected();
        }

        void upMove_Click(object sender, EventArgs e)
        {
            listControl.moveUpSelected();
        }

        void downMove_Click(object sender, EventArgs e)
        {
            listControl.moveDownSelected();
        }

        void bottomMove_Click(object sender, EventArgs e)
        {
            listControl.moveToBottomSelected();
        }

        /// <summary>
        /// Reads the check state of the shutdown menu item, which toggles itself on click.
        /// </summary>
        public bool ShutDownOnDownloadEnd {
        	get { return spegniIlComputerAlTermineDeiDownloadToolStripMenuItem.Checked; }
        }

        // starts the update check
        void controllaAggiornamentiToolStripMenuItem_Click(object sender, EventArgs e)
        {
        	// Program.Update(true) runs on a thread-pool thread. The callback runs there too, so
        	// re-enabling the menu item has to go through Invoke. Once the updater has started the
        	// new version, the window closes there, as File > Exit does.
        	AsyncUpdateDelegate updt = new AsyncUpdateDelegate(Program.Update);
        	ToolStripMenuItem item = (ToolStripMenuItem)sender;
        	
        	// The disabled item blocks a second check while one is running and also turns on the
        	// update note in the info bar.
        	item.Enabled = false;	// si poteva mettere ovviamente il button.Update() ma ho preferito questo
        	
        	updt.BeginInvoke(true,new AsyncCallback(delegate(IAsyncResult ar) {
				Invoke(new genericHandler(delegate() {
					item.Enabled = true;
					try { updt.EndInvoke(ar); }
					catch (Exception ex) { Func.Alert(ex.Message); }
					if (updateClosing)
						Close();
				}));
			}),null);
        }
        #endregion
    }

}
