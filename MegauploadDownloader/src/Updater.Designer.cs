namespace Megaupload_Downloader
{
	partial class Updater
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.progr = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.infos = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progr
			// 
			this.progr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.progr.Location = new System.Drawing.Point(6, 48);
			this.progr.Name = "progr";
			this.progr.Size = new System.Drawing.Size(518, 23);
			this.progr.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(206, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Sto scaricando la nuova verisone/patch...";
			// 
			// infos
			// 
			this.infos.AutoSize = true;
			this.infos.Location = new System.Drawing.Point(6, 74);
			this.infos.Name = "infos";
			this.infos.Size = new System.Drawing.Size(38, 13);
			this.infos.TabIndex = 2;
			this.infos.Text = "0 kb/s";
			// 
			// Updater
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(542, 95);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progr);
			this.Controls.Add(this.infos);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "Updater";
			this.Text = "Updater";
			this.Controls.SetChildIndex(this.infos, 0);
			this.Controls.SetChildIndex(this.progr, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ProgressBar progr;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label infos;
	}
}
