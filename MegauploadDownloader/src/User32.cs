using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Megaupload_Downloader
{
	public delegate bool wndEnumCallback(int hwnd, int lParam);

	public static class WndConstants
	{
		public enum WindowsMessages : int
		{
			WM_WINDOWPOSCHANGED = 0x0047,
			WM_COPYDATA = 0x004A,
			WM_NCHITTEST = 0x0084,
			WM_DRAWCLIPBOARD = 0x0308,
			WM_CHANGECBCHAIN = 0x030D,
			WM_USER = 0x0400,
			MUD_ADDLINKS = WM_USER + 0x0A00,
			MUD_SHOWWINDOW = WM_USER + 0x0A01
		}
	}

	public static class User32
	{
		public delegate void TimerCallback(IntPtr hWnd, uint uMsg, IntPtr nIDEvent, uint dwTime);

		private static readonly List<Timer> timers = new List<Timer>();

		/// <summary>
		/// Calls callback every elapse ms on the UI thread, as a Win32 timer does.
		/// </summary>
		public static void SetTimer(IntPtr hWnd, IntPtr nIDEvent, int elapse, TimerCallback callback, bool start)
		{
			Timer timer = new Timer();
			timer.Interval = elapse;
			timer.Tick += delegate { callback(hWnd, 0x0113, nIDEvent, (uint)Environment.TickCount); };
			timer.Enabled = start;
			timers.Add(timer);
		}

		public static void KillTimers()
		{
			foreach (Timer timer in timers)
				timer.Dispose();
			timers.Clear();
		}

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, WndConstants.WindowsMessages msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

		[DllImport("user32.dll")]
		public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

		[DllImport("user32.dll")]
		public static extern bool EnumWindows(wndEnumCallback callback, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
	}
}
