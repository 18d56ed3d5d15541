using System.Drawing;
using System.Windows.Forms;

namespace Megaupload_Downloader
{
	/// <summary>
	/// The minimise and close buttons drawn in the corner of a borderless MDForm.
	/// </summary>
	public class UpperIcons : UserControl
	{
		public UpperIcons()
		{
			DoubleBuffered = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Pen pen = Megaupload_Downloader.Controls.MDRenderer.downline;
			// Left half: a minimise bar; right half: a cross.
			e.Graphics.DrawLine(pen, 8, Height - 2, 18, Height - 2);
			e.Graphics.DrawLine(pen, 32, 0, 41, Height - 1);
			e.Graphics.DrawLine(pen, 32, Height - 1, 41, 0);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.X < Width / 2)
				ParentForm.WindowState = FormWindowState.Minimized;
			else
				ParentForm.Close();
		}
	}
}
