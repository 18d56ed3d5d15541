using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Megaupload_Downloader.Properties;

namespace Megaupload_Downloader
{
	public delegate void AsyncUpdateDelegate(bool showNoUpdate);

	public static class Program
	{
		public static readonly string appPath = Path.GetDirectoryName(typeof(Program).Assembly.Location) + Path.DirectorySeparatorChar;
		public static Dictionary<string, object> downloadCatchers = new Dictionary<string, object>();
		public static IntPtr mainFormHandle;
		private static Lang lang;

		/// <summary>
		/// The texts in the language that Settings.lang names; read again after it changes.
		/// </summary>
		public static Lang Lang
		{
			get
			{
				if (lang == null || lang.Name != Settings.Default.lang)
					lang = new Lang(Settings.Default.lang);
				return lang;
			}
		}

		[STAThread]
		static void Main(string[] args)
		{
			bool first;
			using (Mutex running = new Mutex(true, "Megaupload Downloader", out first))
			{
				if (!first)
				{
					sendToRunningInstance(string.Join("\n", args));
					return;
				}
				Directory.SetCurrentDirectory(appPath);
				loadPlugins();
				Func.UpdateOptionsFromBackupFile();
				foreach (string dir in new string[] { Settings.Default.downDir, Settings.Default.tempDir, Settings.Default.utilityDir })
					Directory.CreateDirectory(dir);
				Application.EnableVisualStyles();
				MegauploadDownloader main = new MegauploadDownloader();
				mainFormHandle = main.Handle;
				Application.Run(main);
			}
		}

		/// <summary>
		/// Creates once each DwnPlugin with a parameterless constructor in plugins\*.dll, by its server.
		/// </summary>
		internal static void loadPlugins()
		{
			string dir = appPath + "plugins";
			if (!Directory.Exists(dir))
				return;
			// A plugin's reference to the exe binds to the running exe.
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
				new AssemblyName(e.Name).Name == typeof(Program).Assembly.GetName().Name ? typeof(Program).Assembly : null;
			foreach (string dll in Directory.GetFiles(dir, "*.dll"))
				foreach (Type t in Assembly.LoadFrom(dll).GetTypes())
					if (typeof(DwnPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
					{
						DwnPlugin plugin = (DwnPlugin)Activator.CreateInstance(t);
						downloadCatchers[plugin.server] = plugin;
					}
		}

		/// <summary>
		/// Brings the running instance forward and hands it the links (Win32 messages only).
		/// </summary>
		private static void sendToRunningInstance(string links)
		{
			Process current = Process.GetCurrentProcess();
			foreach (Process p in Process.GetProcessesByName(current.ProcessName))
			{
				if (p.Id == current.Id)
					continue;
				IntPtr window = Func.GetHiddenWindowHandle((uint)p.Id);
				if (window == IntPtr.Zero)
					continue;
				User32.SendMessage(window, WndConstants.WindowsMessages.MUD_SHOWWINDOW, IntPtr.Zero, IntPtr.Zero);
				MegauploadDownloader.COPYDATASTRUCT data = new MegauploadDownloader.COPYDATASTRUCT();
				data.lpData = links;
				data.cbData = links.Length + 1;
				IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(data));
				Marshal.StructureToPtr(data, lParam, false);
				User32.SendMessage(window, WndConstants.WindowsMessages.WM_COPYDATA, (IntPtr)1280, lParam);
				Marshal.DestroyStructure(lParam, typeof(MegauploadDownloader.COPYDATASTRUCT));
				Marshal.FreeHGlobal(lParam);
				return;
			}
		}

		public static void clearUpTemps()
		{
			foreach (string file in Directory.GetFiles(Settings.Default.tempDir, "*.mdtmp"))
				File.Delete(file);
		}

		/// <summary>
		/// Reads the version file at Settings.updateUrl (the version on its first line, the address
		/// of the new file on the second) and offers the update when that version is newer.
		/// </summary>
		public static void Update(bool showNoUpdate)
		{
			string[] lines;
			using (WebClient client = new WebClient())
				lines = client.DownloadString(Settings.Default.updateUrl).Trim().Split('\n');
			Version latest = new Version(lines[0].Trim());
			Control main = Control.FromHandle(mainFormHandle);
			if (latest > typeof(Program).Assembly.GetName().Version)
				main.Invoke(new genericHandler(delegate
				{
					if (MessageBox.Show(Lang["UpdateAvailable"].Replace("%a", latest.ToString()), Lang["UpdateCaption"], MessageBoxButtons.YesNo) == DialogResult.Yes)
						Updater.ShowDialog(lines[1].Trim());
				}));
			else if (showNoUpdate)
				main.Invoke(new genericHandler(delegate
				{
					MessageBox.Show(Lang["NoUpdate"], Lang["UpdateCaption"]);
				}));
		}
	}
}
