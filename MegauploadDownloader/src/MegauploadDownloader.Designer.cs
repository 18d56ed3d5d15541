using Megaupload_Downloader.Controls;

namespace Megaupload_Downloader
{
	partial class MegauploadDownloader
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip menu;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem esciToolStripMenuItem;
		private System.Windows.Forms.ToolStrip quickBUttons;
		private AddDownloadBar downloadBar;
		private System.Windows.Forms.ToolStripButton startIt;
		private System.Windows.Forms.ToolStripButton pauseIt;
		private System.Windows.Forms.ToolStripButton stopIt;
		private System.Windows.Forms.ToolStripMenuItem infoMenu;
		private System.Windows.Forms.ToolStripMenuItem websiteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem infoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem modificaToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copiaIndirizzoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem incollaLinkToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem eliminaLinkToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem apriCartellaDeiFileScaricatiToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem opzioniToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem controllaAggiornamentiToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem apriElencoFileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem esportaElencoFileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pulisciFileTemporaneiToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton opendDownloadFolder;
		private System.Windows.Forms.ToolStripMenuItem visitBugPageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reportABugToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton deleteIt;
		private System.Windows.Forms.ToolStripButton pasteIt;
		private System.Windows.Forms.ToolStripMenuItem visitThisProjectsPageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem importaLinksToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton options;
		private System.Windows.Forms.ToolStripButton topMove;
		private System.Windows.Forms.ToolStripButton upMove;
		private System.Windows.Forms.ToolStripButton downMove;
		private System.Windows.Forms.ToolStripButton bottomMove;
		private Megaupload_Downloader.Controls.ListBox listControl;
		private System.Windows.Forms.ToolStripMenuItem strumentiToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem controllaLiksToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem spegniIlComputerAlTermineDeiDownloadToolStripMenuItem;

		protected override void Dispose(bool disposing)
		{
			User32.KillTimers();
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MegauploadDownloader));
			this.menu = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.apriElencoFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.esciToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.modificaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copiaIndirizzoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.incollaLinkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.eliminaLinkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.strumentiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importaLinksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.esportaElencoFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.controllaLiksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.apriCartellaDeiFileScaricatiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pulisciFileTemporaneiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.opzioniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.spegniIlComputerAlTermineDeiDownloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.websiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.visitBugPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.visitThisProjectsPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reportABugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.controllaAggiornamentiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quickBUttons = new System.Windows.Forms.ToolStrip();
			this.startIt = new System.Windows.Forms.ToolStripButton();
			this.pauseIt = new System.Windows.Forms.ToolStripButton();
			this.stopIt = new System.Windows.Forms.ToolStripButton();
			this.deleteIt = new System.Windows.Forms.ToolStripButton();
			this.pasteIt = new System.Windows.Forms.ToolStripButton();
			this.opendDownloadFolder = new System.Windows.Forms.ToolStripButton();
			this.topMove = new System.Windows.Forms.ToolStripButton();
			this.upMove = new System.Windows.Forms.ToolStripButton();
			this.downMove = new System.Windows.Forms.ToolStripButton();
			this.bottomMove = new System.Windows.Forms.ToolStripButton();
			this.options = new System.Windows.Forms.ToolStripButton();
			this.downloadBar = new AddDownloadBar();
			this.listControl = new Megaupload_Downloader.Controls.ListBox();
			this.menu.SuspendLayout();
			this.quickBUttons.SuspendLayout();
			this.SuspendLayout();
			// 
			// menu
			// 
			this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.modificaToolStripMenuItem,
				this.strumentiToolStripMenuItem,
				this.infoMenu});
			this.menu.Location = new System.Drawing.Point(3, 30);
			this.menu.Name = "menu";
			this.menu.Padding = new System.Windows.Forms.Padding(3, 2, 0, 2);
			this.menu.Size = new System.Drawing.Size(742, 24);
			this.menu.TabIndex = 9;
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.apriElencoFileToolStripMenuItem,
				this.esciToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// apriElencoFileToolStripMenuItem
			// 
			this.apriElencoFileToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.apriElencoFileToolStripMenuItem.Name = "apriElencoFileToolStripMenuItem";
			this.apriElencoFileToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.apriElencoFileToolStripMenuItem.Text = "Apri elenco file";
			this.apriElencoFileToolStripMenuItem.Click += new System.EventHandler(this.apriElencoFileToolStripMenuItem_Click);
			// 
			// esciToolStripMenuItem
			// 
			this.esciToolStripMenuItem.Name = "esciToolStripMenuItem";
			this.esciToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.esciToolStripMenuItem.Text = "Esci";
			// 
			// modificaToolStripMenuItem
			// 
			this.modificaToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.copiaIndirizzoToolStripMenuItem,
				this.incollaLinkToolStripMenuItem,
				this.eliminaLinkToolStripMenuItem});
			this.modificaToolStripMenuItem.Name = "modificaToolStripMenuItem";
			this.modificaToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
			this.modificaToolStripMenuItem.Text = "Modifica";
			// 
			// copiaIndirizzoToolStripMenuItem
			// 
			this.copiaIndirizzoToolStripMenuItem.Name = "copiaIndirizzoToolStripMenuItem";
			this.copiaIndirizzoToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.copiaIndirizzoToolStripMenuItem.Text = "Copia indirizzo";
			// 
			// incollaLinkToolStripMenuItem
			// 
			this.incollaLinkToolStripMenuItem.Name = "incollaLinkToolStripMenuItem";
			this.incollaLinkToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.incollaLinkToolStripMenuItem.Text = "Incolla indirizzo";
			// 
			// eliminaLinkToolStripMenuItem
			// 
			this.eliminaLinkToolStripMenuItem.Name = "eliminaLinkToolStripMenuItem";
			this.eliminaLinkToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.eliminaLinkToolStripMenuItem.Text = "Elimina indirizzo";
			this.eliminaLinkToolStripMenuItem.Click += new System.EventHandler(this.eliminaLinkToolStripMenuItem_Click);
			// 
			// strumentiToolStripMenuItem
			// 
			this.strumentiToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.importaLinksToolStripMenuItem,
				this.esportaElencoFileToolStripMenuItem,
				this.controllaLiksToolStripMenuItem,
				this.apriCartellaDeiFileScaricatiToolStripMenuItem,
				this.pulisciFileTemporaneiToolStripMenuItem,
				this.opzioniToolStripMenuItem,
				this.spegniIlComputerAlTermineDeiDownloadToolStripMenuItem});
			this.strumentiToolStripMenuItem.Name = "strumentiToolStripMenuItem";
			this.strumentiToolStripMenuItem.Size = new System.Drawing.Size(71, 20);
			this.strumentiToolStripMenuItem.Text = "Strumenti";
			// 
			// importaLinksToolStripMenuItem
			// 
			this.importaLinksToolStripMenuItem.Name = "importaLinksToolStripMenuItem";
			this.importaLinksToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.importaLinksToolStripMenuItem.Text = "Importa links";
			this.importaLinksToolStripMenuItem.Click += new System.EventHandler(this.importaLinksToolStripMenuItem_Click);
			// 
			// esportaElencoFileToolStripMenuItem
			// 
			this.esportaElencoFileToolStripMenuItem.Name = "esportaElencoFileToolStripMenuItem";
			this.esportaElencoFileToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.esportaElencoFileToolStripMenuItem.Text = "Esporta elenco file";
			this.esportaElencoFileToolStripMenuItem.Click += new System.EventHandler(this.esportaElencoFileToolStripMenuItem_Click);
			// 
			// controllaLiksToolStripMenuItem
			// 
			this.controllaLiksToolStripMenuItem.Name = "controllaLiksToolStripMenuItem";
			this.controllaLiksToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.controllaLiksToolStripMenuItem.Text = "Controlla links";
			// 
			// apriCartellaDeiFileScaricatiToolStripMenuItem
			// 
			this.apriCartellaDeiFileScaricatiToolStripMenuItem.Name = "apriCartellaDeiFileScaricatiToolStripMenuItem";
			this.apriCartellaDeiFileScaricatiToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.apriCartellaDeiFileScaricatiToolStripMenuItem.Text = "Apri cartella dei file scaricati";
			this.apriCartellaDeiFileScaricatiToolStripMenuItem.Click += new System.EventHandler(this.apriCartellaDeiFileScaricatiToolStripMenuItem_Click);
			// 
			// pulisciFileTemporaneiToolStripMenuItem
			// 
			this.pulisciFileTemporaneiToolStripMenuItem.Name = "pulisciFileTemporaneiToolStripMenuItem";
			this.pulisciFileTemporaneiToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.pulisciFileTemporaneiToolStripMenuItem.Text = "Pulisci file temporanei";
			this.pulisciFileTemporaneiToolStripMenuItem.Click += new System.EventHandler(this.pulisciFileTemporaneiToolStripMenuItem_Click);
			// 
			// opzioniToolStripMenuItem
			// 
			this.opzioniToolStripMenuItem.Name = "opzioniToolStripMenuItem";
			this.opzioniToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.opzioniToolStripMenuItem.Text = "Opzioni";
			this.opzioniToolStripMenuItem.Click += new System.EventHandler(this.opzioniToolStripMenuItem_Click);
			// 
			// spegniIlComputerAlTermineDeiDownloadToolStripMenuItem
			// 
			this.spegniIlComputerAlTermineDeiDownloadToolStripMenuItem.CheckOnClick = true;
			this.spegniIlComputerAlTermineDeiDownloadToolStripMenuItem.Name = "spegniIlComputerAlTermineDeiDownloadToolStripMenuItem";
			this.spegniIlComputerAlTermineDeiDownloadToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.spegniIlComputerAlTermineDeiDownloadToolStripMenuItem.Text = "ShutDown";
			// 
			// infoMenu
			// 
			this.infoMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.websiteToolStripMenuItem,
				this.visitBugPageToolStripMenuItem,
				this.visitThisProjectsPageToolStripMenuItem,
				this.reportABugToolStripMenuItem,
				this.infoToolStripMenuItem,
				this.controllaAggiornamentiToolStripMenuItem});
			this.infoMenu.Name = "infoMenu";
			this.infoMenu.Size = new System.Drawing.Size(24, 20);
			this.infoMenu.Text = "?";
			// 
			// websiteToolStripMenuItem
			// 
			this.websiteToolStripMenuItem.Name = "websiteToolStripMenuItem";
			this.websiteToolStripMenuItem.Size = new System.Drawing.Size(254, 22);
			this.websiteToolStripMenuItem.Text = "Website";
			this.websiteToolStripMenuItem.Click += new System.EventHandler(this.websiteToolStripMenuItem_Click);
			// 
			// visitBugPageToolStripMenuItem
			// 
			this.visitBugPageToolStripMenuItem.Name = "visitBugPageToolStripMenuItem";
			this.visitBugPageToolStripMenuItem.Size = new System.Drawing.Size(254, 22);
			this.visitBugPageToolStripMenuItem.Text = "Visita la pagina degli errori";
			this.visitBugPageToolStripMenuItem.Click += new System.EventHandler(this.visitBugPageToolStripMenuItem_Click);
			// 
			// visitThisProjectsPageToolStripMenuItem
			// 
			this.visitThisProjectsPageToolStripMenuItem.Name = "visitThisProjectsPageToolStripMenuItem";
			this.visitThisProjectsPageToolStripMenuItem.Size = new System.Drawing.Size(254, 22);
			this.visitThisProjectsPageToolStripMenuItem.Text = "Visita la pagina di questo progetto";
			this.visitThisProjectsPageToolStripMenuItem.Click += new System.EventHandler(this.visitThisProjectsPageToolStripMenuItem_Click);
			// 
			// reportABugToolStripMenuItem
			// 
			this.reportABugToolStripMenuItem.Name = "reportABugToolStripMenuItem";
			this.reportABugToolStripMenuItem.Size = new System.Drawing.Size(254, 22);
			this.reportABugToolStripMenuItem.Text = "Segnale un errore";
			this.reportABugToolStripMenuItem.Click += new System.EventHandler(this.reportABugToolStripMenuItem_Click);
			// 
			// infoToolStripMenuItem
			// 
			this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
			this.infoToolStripMenuItem.Size = new System.Drawing.Size(254, 22);
			this.infoToolStripMenuItem.Text = "Informazioni";
			this.infoToolStripMenuItem.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
			// 
			// controllaAggiornamentiToolStripMenuItem
			// 
			this.controllaAggiornamentiToolStripMenuItem.ImageTransparentColor = System.Drawing.SystemColors.Control;
			this.controllaAggiornamentiToolStripMenuItem.Name = "controllaAggiornamentiToolStripMenuItem";
			this.controllaAggiornamentiToolStripMenuItem.Size = new System.Drawing.Size(254, 22);
			this.controllaAggiornamentiToolStripMenuItem.Text = "Controlla aggiornamenti";
			this.controllaAggiornamentiToolStripMenuItem.Click += new System.EventHandler(this.controllaAggiornamentiToolStripMenuItem_Click);
			// 
			// quickBUttons
			// 
			this.quickBUttons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.quickBUttons.ImageScalingSize = new System.Drawing.Size(44, 44);
			this.quickBUttons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.startIt,
				this.pauseIt,
				this.stopIt,
				this.deleteIt,
				this.pasteIt,
				this.opendDownloadFolder,
				this.topMove,
				this.upMove,
				this.downMove,
				this.bottomMove,
				this.options});
			this.quickBUttons.Location = new System.Drawing.Point(3, 54);
			this.quickBUttons.Name = "quickBUttons";
			this.quickBUttons.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.quickBUttons.Size = new System.Drawing.Size(742, 52);
			this.quickBUttons.TabIndex = 10;
			this.quickBUttons.Text = "toolStrip1";
			// 
			// startIt
			// 
			this.startIt.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.control_play_hover;
			this.startIt.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.startIt.Image = global::Megaupload_Downloader.Properties.Resources.control_play;
			this.startIt.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.startIt.Name = "startIt";
			this.startIt.Size = new System.Drawing.Size(48, 48);
			this.startIt.Text = "Start download";
			this.startIt.Click += new System.EventHandler(this.startIt_Click);
			// 
			// pauseIt
			// 
			this.pauseIt.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.control_pause_hover;
			this.pauseIt.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pauseIt.Image = ((System.Drawing.Image)(resources.GetObject("pauseIt.Image")));
			this.pauseIt.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.pauseIt.Name = "pauseIt";
			this.pauseIt.Size = new System.Drawing.Size(48, 48);
			this.pauseIt.Text = "Pausa";
			this.pauseIt.Click += new System.EventHandler(this.PauseIt);
			// 
			// stopIt
			// 
			this.stopIt.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.control_stop_hover;
			this.stopIt.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.stopIt.Image = ((System.Drawing.Image)(resources.GetObject("stopIt.Image")));
			this.stopIt.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stopIt.Name = "stopIt";
			this.stopIt.Size = new System.Drawing.Size(48, 48);
			this.stopIt.Text = "Stop Download";
			this.stopIt.Click += new System.EventHandler(this.stopIt_Click);
			// 
			// deleteIt
			// 
			this.deleteIt.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.bin_hover;
			this.deleteIt.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.deleteIt.Image = global::Megaupload_Downloader.Properties.Resources.bin;
			this.deleteIt.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.deleteIt.Name = "deleteIt";
			this.deleteIt.Size = new System.Drawing.Size(48, 48);
			this.deleteIt.Text = "Elimina indirizzo";
			this.deleteIt.Click += new System.EventHandler(this.eliminaLinkToolStripMenuItem_Click);
			// 
			// pasteIt
			// 
			this.pasteIt.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.paste_hover;
			this.pasteIt.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pasteIt.Image = ((System.Drawing.Image)(resources.GetObject("pasteIt.Image")));
			this.pasteIt.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.pasteIt.Name = "pasteIt";
			this.pasteIt.Size = new System.Drawing.Size(48, 48);
			this.pasteIt.Text = "Incolla indirizzo";
			// 
			// opendDownloadFolder
			// 
			this.opendDownloadFolder.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.folder_hover;
			this.opendDownloadFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.opendDownloadFolder.Image = global::Megaupload_Downloader.Properties.Resources.folder;
			this.opendDownloadFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.opendDownloadFolder.Name = "opendDownloadFolder";
			this.opendDownloadFolder.Size = new System.Drawing.Size(48, 48);
			this.opendDownloadFolder.Text = "Apri cartella downloads";
			this.opendDownloadFolder.Click += new System.EventHandler(this.apriCartellaDeiFileScaricatiToolStripMenuItem_Click);
			// 
			// topMove
			// 
			this.topMove.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.top_hover;
			this.topMove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.topMove.Image = ((System.Drawing.Image)(resources.GetObject("topMove.Image")));
			this.topMove.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.topMove.Name = "topMove";
			this.topMove.Size = new System.Drawing.Size(48, 48);
			this.topMove.Text = "move on top";
			this.topMove.Click += new System.EventHandler(this.topMove_Click);
			// 
			// upMove
			// 
			this.upMove.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.up_hover;
			this.upMove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.upMove.Image = ((System.Drawing.Image)(resources.GetObject("upMove.Image")));
			this.upMove.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.upMove.Name = "upMove";
			this.upMove.Size = new System.Drawing.Size(48, 48);
			this.upMove.Text = "Move up";
			this.upMove.Click += new System.EventHandler(this.upMove_Click);
			// 
			// downMove
			// 
			this.downMove.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.down_hover;
			this.downMove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.downMove.Image = ((System.Drawing.Image)(resources.GetObject("downMove.Image")));
			this.downMove.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.downMove.Name = "downMove";
			this.downMove.Size = new System.Drawing.Size(48, 48);
			this.downMove.Text = "Move Down";
			this.downMove.Click += new System.EventHandler(this.downMove_Click);
			// 
			// bottomMove
			// 
			this.bottomMove.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.bottom_hover;
			this.bottomMove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bottomMove.Image = ((System.Drawing.Image)(resources.GetObject("bottomMove.Image")));
			this.bottomMove.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.bottomMove.Name = "bottomMove";
			this.bottomMove.Size = new System.Drawing.Size(48, 48);
			this.bottomMove.Text = "Move to the bottom";
			this.bottomMove.Click += new System.EventHandler(this.bottomMove_Click);
			// 
			// options
			// 
			this.options.BackgroundImage = global::Megaupload_Downloader.Properties.Resources.options_hover;
			this.options.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.options.Image = ((System.Drawing.Image)(resources.GetObject("options.Image")));
			this.options.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.options.Name = "options";
			this.options.Size = new System.Drawing.Size(48, 48);
			this.options.Text = "Options";
			this.options.Click += new System.EventHandler(this.opzioniToolStripMenuItem_Click);
			// 
			// downloadBar
			// 
			this.downloadBar.AllowDrop = true;
			this.downloadBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.downloadBar.Location = new System.Drawing.Point(7, 108);
			this.downloadBar.Name = "downloadBar";
			this.downloadBar.Size = new System.Drawing.Size(738, 30);
			this.downloadBar.TabIndex = 11;
			// 
			// listControl
			// 
			this.listControl.AllowDrop = true;
			this.listControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listControl.BackColor = System.Drawing.Color.White;
			this.listControl.Location = new System.Drawing.Point(3, 144);
			this.listControl.Name = "listControl";
			this.listControl.Size = new System.Drawing.Size(741, 315);
			this.listControl.TabIndex = 12;
			// 
			// MegauploadDownloader
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(244)))), ((int)(((byte)(255)))));
			this.ClientSize = new System.Drawing.Size(748, 478);
			this.Controls.Add(this.listControl);
			this.Controls.Add(this.downloadBar);
			this.Controls.Add(this.quickBUttons);
			this.Controls.Add(this.menu);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = global::Megaupload_Downloader.Properties.Resources.mdIco;
			this.Location = new System.Drawing.Point(0, 0);
			this.MainMenuStrip = this.menu;
			this.MinimumSize = new System.Drawing.Size(700, 460);
			this.Name = "MegauploadDownloader";
			this.Padding = new System.Windows.Forms.Padding(3, 30, 3, 3);
			this.Text = "Megaupload Downloader";
			this.Controls.SetChildIndex(this.menu, 0);
			this.Controls.SetChildIndex(this.quickBUttons, 0);
			this.Controls.SetChildIndex(this.downloadBar, 0);
			this.Controls.SetChildIndex(this.listControl, 0);
			this.menu.ResumeLayout(false);
			this.menu.PerformLayout();
			this.quickBUttons.ResumeLayout(false);
			this.quickBUttons.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
