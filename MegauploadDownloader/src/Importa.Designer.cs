namespace Megaupload_Downloader
{
	partial class Import
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.servers = new System.Windows.Forms.CheckedListBox();
			this.ServerLabel = new System.Windows.Forms.Label();
			this.FromUrlGroup = new System.Windows.Forms.GroupBox();
			this.urlImport = new System.Windows.Forms.Button();
			this.urlTB = new System.Windows.Forms.TextBox();
			this.FromFileGroup = new System.Windows.Forms.GroupBox();
			this.browse = new System.Windows.Forms.Button();
			this.fileImport = new System.Windows.Forms.Button();
			this.FileTb = new System.Windows.Forms.TextBox();
			this.button4 = new System.Windows.Forms.Button();
			this.importCount = new System.Windows.Forms.Label();
			this.FromUrlGroup.SuspendLayout();
			this.FromFileGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// servers
			// 
			this.servers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.servers.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.servers.FormattingEnabled = true;
			this.servers.Location = new System.Drawing.Point(16, 55);
			this.servers.Name = "servers";
			this.servers.Size = new System.Drawing.Size(467, 49);
			this.servers.TabIndex = 0;
			// 
			// ServerLabel
			// 
			this.ServerLabel.AutoSize = true;
			this.ServerLabel.Location = new System.Drawing.Point(13, 35);
			this.ServerLabel.Name = "ServerLabel";
			this.ServerLabel.Size = new System.Drawing.Size(107, 13);
			this.ServerLabel.TabIndex = 1;
			this.ServerLabel.Text = "Servers da importare:";
			// 
			// FromUrlGroup
			// 
			this.FromUrlGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FromUrlGroup.Controls.Add(this.urlImport);
			this.FromUrlGroup.Controls.Add(this.urlTB);
			this.FromUrlGroup.Location = new System.Drawing.Point(16, 110);
			this.FromUrlGroup.Name = "FromUrlGroup";
			this.FromUrlGroup.Size = new System.Drawing.Size(467, 46);
			this.FromUrlGroup.TabIndex = 2;
			this.FromUrlGroup.TabStop = false;
			this.FromUrlGroup.Text = "..da URL";
			// 
			// urlImport
			// 
			this.urlImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.urlImport.Location = new System.Drawing.Point(386, 17);
			this.urlImport.Name = "urlImport";
			this.urlImport.Size = new System.Drawing.Size(75, 23);
			this.urlImport.TabIndex = 3;
			this.urlImport.Text = "Importa";
			this.urlImport.UseVisualStyleBackColor = true;
			this.urlImport.Click += new System.EventHandler(this.urlImportClick);
			// 
			// urlTB
			// 
			this.urlTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.urlTB.Location = new System.Drawing.Point(6, 19);
			this.urlTB.Name = "urlTB";
			this.urlTB.Size = new System.Drawing.Size(374, 20);
			this.urlTB.TabIndex = 0;
			// 
			// FromFileGroup
			// 
			this.FromFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FromFileGroup.Controls.Add(this.browse);
			this.FromFileGroup.Controls.Add(this.fileImport);
			this.FromFileGroup.Controls.Add(this.FileTb);
			this.FromFileGroup.Location = new System.Drawing.Point(16, 162);
			this.FromFileGroup.Name = "FromFileGroup";
			this.FromFileGroup.Size = new System.Drawing.Size(467, 46);
			this.FromFileGroup.TabIndex = 4;
			this.FromFileGroup.TabStop = false;
			this.FromFileGroup.Text = "..da file";
			// 
			// browse
			// 
			this.browse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browse.AutoSize = true;
			this.browse.Location = new System.Drawing.Point(324, 17);
			this.browse.Name = "browse";
			this.browse.Size = new System.Drawing.Size(56, 23);
			this.browse.TabIndex = 5;
			this.browse.Text = "Sfoglia..";
			this.browse.UseVisualStyleBackColor = true;
			this.browse.Click += new System.EventHandler(this.browseClick);
			// 
			// fileImport
			// 
			this.fileImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.fileImport.AutoSize = true;
			this.fileImport.Location = new System.Drawing.Point(386, 17);
			this.fileImport.Name = "fileImport";
			this.fileImport.Size = new System.Drawing.Size(75, 23);
			this.fileImport.TabIndex = 3;
			this.fileImport.Text = "Importa";
			this.fileImport.UseVisualStyleBackColor = true;
			this.fileImport.Click += new System.EventHandler(this.fileImportClick);
			// 
			// FileTb
			// 
			this.FileTb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FileTb.Location = new System.Drawing.Point(6, 19);
			this.FileTb.Name = "FileTb";
			this.FileTb.ReadOnly = true;
			this.FileTb.Size = new System.Drawing.Size(312, 20);
			this.FileTb.TabIndex = 0;
			this.FileTb.Click += new System.EventHandler(this._browse);
			// 
			// button4
			// 
			this.button4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button4.Location = new System.Drawing.Point(408, 214);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(75, 23);
			this.button4.TabIndex = 5;
			this.button4.Text = "Chiudi";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.closeClick);
			// 
			// importCount
			// 
			this.importCount.AutoSize = true;
			this.importCount.Location = new System.Drawing.Point(17, 193);
			this.importCount.Name = "importCount";
			this.importCount.Size = new System.Drawing.Size(0, 13);
			this.importCount.TabIndex = 6;
			// 
			// Import
			// 
			this.ClientSize = new System.Drawing.Size(499, 245);
			this.Controls.Add(this.importCount);
			this.Controls.Add(this.ServerLabel);
			this.Controls.Add(this.servers);
			this.Controls.Add(this.FromUrlGroup);
			this.Controls.Add(this.FromFileGroup);
			this.Controls.Add(this.button4);
			this.Location = new System.Drawing.Point(0, 0);
			this.MaximumSize = new System.Drawing.Size(499, 245);
			this.MinimumSize = new System.Drawing.Size(499, 245);
			this.Name = "Import";
			this.ShowIcon = false;
			this.Text = "Importa...";
			this.Controls.SetChildIndex(this.button4, 0);
			this.Controls.SetChildIndex(this.FromFileGroup, 0);
			this.Controls.SetChildIndex(this.FromUrlGroup, 0);
			this.Controls.SetChildIndex(this.servers, 0);
			this.Controls.SetChildIndex(this.ServerLabel, 0);
			this.Controls.SetChildIndex(this.importCount, 0);
			this.FromUrlGroup.ResumeLayout(false);
			this.FromUrlGroup.PerformLayout();
			this.FromFileGroup.ResumeLayout(false);
			this.FromFileGroup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.CheckedListBox servers;
		private System.Windows.Forms.Label ServerLabel;
		private System.Windows.Forms.GroupBox FromUrlGroup;
		private System.Windows.Forms.Button urlImport;
		private System.Windows.Forms.TextBox urlTB;
		private System.Windows.Forms.GroupBox FromFileGroup;
		private System.Windows.Forms.Button browse;
		private System.Windows.Forms.Button fileImport;
		private System.Windows.Forms.TextBox FileTb;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Label importCount;
	}
}
