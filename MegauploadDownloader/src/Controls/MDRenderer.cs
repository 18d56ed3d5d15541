using System.Drawing;

namespace Megaupload_Downloader.Controls
{
	public static class MDRenderer
	{
		/// <summary>
		/// The separator line under bars and around the list, in the border's blue.
		/// </summary>
		public static readonly Pen downline = new Pen(Color.FromArgb(255, 68, 154, 255), 1);
	}
}
