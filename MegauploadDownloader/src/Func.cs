/*
 * Holds shared static helpers for a download manager. They cover size, time and file-name
 * formatting for display, and reading and writing the download-entry file named by
 * Settings.Default.currentDownFile. They also split GIF frames, open a TCP socket to a URL's host,
 * unescape URL text and pull links out of text. Other helpers find a window by process id, restore
 * options and settings from an AppData backup folder, and request an OS shutdown through WMI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Megaupload_Downloader.Properties;
using System.Web;
using System.Management;

namespace Megaupload_Downloader
{
	public static class Func
	{
		public const double toGrad = 180d / Math.PI;

		/// <summary>
		/// Divides by 1024 until below 1024 and uses the count as the unit index, so 1536 becomes
		/// "1.50 Kb".
		/// </summary>
		public static string getByteFormat(long bytes)
		{
			float val = bytes;
			int step = 0;
			while(val >= 1024)
			{
				val /= 1024;
				step++;
			}
			string[] format = new string[] { " byte", " Kb", " Mb", " Gb", " Tb" };
			return val.ToString("0.00") + format[step];
		}

		/// <summary>
		/// Above one day only whole days are shown, so 200000 gives "2" plus Program.Lang["days"].
		/// Otherwise it gives h:mm:ss: 3725 gives "1:02:05", and exactly 86400 gives "24:00:00".
		/// </summary>
		public static string getSecondsFormat(int sec)
		{
			if(sec > 24*60*60)
			{
				return sec / (24 * 60 * 60) + Program.Lang["days"];
			}
			int s = sec % 60;
			string ss = s.ToString("00");
			sec /= 60;
			int m = sec % 60;
			string sm = m.ToString("00");
			sec /= 60;
			string sh = sec.ToString();
			return sh + ":" + sm + ":" + ss;
		}

		/// <summary>
		/// One line of the entry file; complete comes from the line's leading 'c' or 'u' flag.
		/// </summary>
		public struct DEntry
		{
			public string url, pointer, tpointer;
			public bool complete;
		}

		internal static DEntry[] getDownloadEntries()
		{
			string entries = null;
			string file = Path.IsPathRooted(Settings.Default.currentDownFile) ? Settings.Default.currentDownFile : (Program.appPath + Settings.Default.currentDownFile);
			if (File.Exists(file))
				entries = File.ReadAllText(file);
			else
				entries = "";
			if(entries == "" || entries == null)
				return new DEntry[0];
			List<DEntry> R = new List<DEntry>(); 
			foreach(string rd in entries.Split("\n".ToCharArray()))
			{
				if(rd.Trim() != "")
				{
					// Appending "\r\r" guarantees at least three fields, so a line without
					// pointers gets empty pointer and tpointer.
					string[] splitted = (rd.Trim() + "\r\r").Split("\r".ToCharArray());
					DEntry c = new DEntry();
					c.complete = rd.Trim()[0].ToString().ToLower() == "c";
					c.url = splitted[0].Trim().Substring(1);
					c.pointer = splitted[1];
					c.tpointer = splitted[2];
					R.Add(c);
				}
			}
			return R.ToArray();
		}

		/// <summary>
		/// Writes entries in the format getDownloadEntries reads, joined by "\n".
		/// </summary>
		internal static void saveEntries(DEntry[] entries)
		{
			using (FileStream F = File.OpenWrite(Path.IsPathRooted(Settings.Default.currentDownFile) ? Settings.Default.currentDownFile : (Program.appPath + Settings.Default.currentDownFile)))
			{
				string data = "";
				foreach (DEntry v in entries)
					data += (data.Length > 0 ? "\n" : "") + (v.complete ? "c" : "u") + v.url + "\r" + v.pointer + "\r" + v.tpointer;
				// OpenWrite does not truncate, so setting the length drops leftover bytes from a
				// longer earlier file.
				F.SetLength(data.Length);
				F.Write(Encoding.ASCII.GetBytes(data), 0, data.Length);
			}
		}

		/// <summary>
		/// Each frame is drawn into its own bitmap because SelectActiveFrame changes the one shared
		/// image. Returns null when the image reports no frame dimensions.
		/// </summary>
		public static Bitmap[] getImagesFromGif(Image _img)
		{
			if (_img.FrameDimensionsList.Length > 0)
			{
				var dimension = new FrameDimension(_img.FrameDimensionsList[0]);
				List<Bitmap> R = new List<Bitmap>();
				for (int index = 0; index < _img.GetFrameCount(dimension); index++)
				{
					_img.SelectActiveFrame(dimension, index);
					Bitmap _img2 = new Bitmap(_img.Width, _img.Height);
					Graphics g = Graphics.FromImage(_img2);
					g.Clear(Color.Transparent);
					g.DrawImage(_img, 0, 0, _img.Width, _img.Height);
					g.Dispose();
					R.Add(_img2);
				}
				return R.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Tries each resolved address in order and keeps the first that connects; failed sockets
		/// are closed.
		/// </summary>
		public static Socket initSock(Uri url)
		{
			Socket _s = null;
			IPHostEntry hostEntry = Dns.GetHostEntry(url.Host);
			foreach (IPAddress address in hostEntry.AddressList)
			{
				IPEndPoint ipe = new IPEndPoint(address, url.Port);
				Socket tempSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				try { tempSocket.Connect(ipe); }
				catch (SocketException) { tempSocket.Close(); continue; }
				if (tempSocket.Connected)
				{
					_s = tempSocket;
					break;
				} 
			}
			if(_s == null || !_s.Connected)
				throw new Exception("Could not connect to the server");
			// Gives reads on the returned socket a 10-second receive timeout.
			_s.ReceiveTimeout = 10000;
			return _s;
		}
		/// <summary>
		/// Serves both patterns in urlUnescape: a match starting with '&amp;' is parsed as decimal,
		/// any other as hex.
		/// </summary>
		private static string hexChar(Match m)
		{
			int b;
			if (m.Value[0] == '&')
			{ // Decimal escape
				b = int.Parse(m.Groups[1].Value);
			}
			else
			{ // Must be a Hex escape
				b = int.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.HexNumber);
			}
			return ((char)b).ToString();
		}

		/// <summary>
		/// '+' becomes a space first, then "%41" becomes 'A' and "&amp;#65;" becomes 'A'.
		/// </summary>
		public static string urlUnescape(string s)
		{
			string R = "";
			s = s.Replace('+', ' ');
			R = Regex.Replace(s, @"%([0-9a-fA-F]{2})", hexChar);
			R = Regex.Replace(R, @"&#([0-9a-fA-F]+);", hexChar);
			return R;
		}

		internal static void Alert(string p)
		{
			MessageBox.Show(p);
		}

		/// <summary>
		/// Keeps only the first occurrence of each URL, in text order.
		/// </summary>
		public static string[] getLinks(string p)
		{
			List<string> R = new List<string>();
			MatchCollection L = Regex.Matches(p, @"http[s]?\://[0-9a-zA-Z\!\*'\(\);\:@\&=\-\+\$\,/\?%_#\[\]\.]+");
			foreach (Match m in L)
				if (!R.Contains(m.Value))
					R.Add(m.Value);
			return R.ToArray();
		}

		/// <summary>
		/// When the text is too wide, it splits it into a stem and an extension from the last dot.
		/// It draws the stem clipped to the width left over after ".. " plus the extension, then
		/// draws that suffix right after it.
		/// </summary>
		internal static void DrawFixedFileString(string s, Rectangle limits, Graphics g, Font font, Brush brush)
		{
			SizeF TS = g.MeasureString(s, font);
			if (TS.Width > limits.Width)
			{
				Match m = Regex.Match(s, s.Contains(".") ? @"^(.*)(\.[^\.]*)$" : @"^(.*)([^\.]*)$");
				int charLimit = (int)Math.Ceiling(limits.Width - g.MeasureString(".. " + m.Groups[2].Value, font).Width);
				if (charLimit < 0)
					charLimit = 0;
				StringFormat f = new StringFormat();
				f.Trimming = StringTrimming.Character;
				g.DrawString(m.Groups[1].Value, font, brush, new RectangleF(limits.Location, new SizeF(charLimit != 0 ? charLimit + 3 : -1, limits.Height)), f);
				limits.X += charLimit;
				g.DrawString(".. " + m.Groups[2].Value, font, brush, limits);
			}
			else
				g.DrawString(s, font, brush, limits);
		}

		/// <summary>
		/// Returns the shortened string instead of drawing it. Example: width 100 and ".. .txt"
		/// measuring 30 leave charLimit 70. A 20-character stem measuring 140 gives an estimate of
		/// ceil(70*20/140) = 10 characters. The loop then drops characters until the stem fits in
		/// 70.
		/// </summary>
		internal static string GetFixedFileString(string s, int w, Font font, Graphics g)
		{
			SizeF TS = g.MeasureString(s, font);
			if (TS.Width < w)
				return s;
			else
			{
				Match m = Regex.Match(s, s.Contains(".") ? @"^(.*)(\.[^\.]*)$" : @"^(.*)([^\.]*)$");
				int charLimit = (int)Math.Ceiling(w - g.MeasureString(".. " + m.Groups[2].Value, font).Width);
				if (charLimit < 0)
					charLimit = 0;
				int count = (int)Math.Ceiling(charLimit * m.Groups[1].Length / g.MeasureString(m.Groups[1].Value, font).Width);
				while (g.MeasureString(m.Groups[1].Value.Remove(count), font).Width > charLimit)
					count--;
				return m.Groups[1].Value.Remove(count) + ".. " + m.Groups[2].Value;
			}
		}

		/// <summary>
		/// Walks top-level windows and returns the first one whose owning process id matches, or
		/// IntPtr.Zero if none does. Returning false from the callback stops the walk, and R is
		/// captured by the delegate.
		/// </summary>
		public static IntPtr GetHiddenWindowHandle(uint process)
		{
			IntPtr R = IntPtr.Zero;
			wndEnumCallback callback = delegate(int hwnd, int lParam)
				{
					uint nprocess;
					User32.GetWindowThreadProcessId((IntPtr)hwnd, out nprocess);
					if (nprocess == process)
					{
						R = (IntPtr)hwnd;
						return false;
					}
					return true;
				};
			User32.EnumWindows(callback, (IntPtr)6);
			return R;
		}

		/// <summary>
		/// Each file in AppData\opRecovery is named after a key in Program.downloadCatchers or
		/// after a settings type. Catcher files are applied only when the catcher is an OptionType.
		/// The folder is deleted afterwards, including files that were skipped.
		/// </summary>
		internal static void UpdateOptionsFromBackupFile()
		{
			string backupDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+"\\opRecovery\\";
			if(!Directory.Exists(backupDir))
				return;
			foreach(string f in Directory.GetFiles(backupDir))
			{
				using (FileStream s = File.OpenRead(f))
				{
					string fname = Path.GetFileName(f);
					if (Program.downloadCatchers.ContainsKey(fname))
					{
						if(!(Program.downloadCatchers[fname] is OptionType))
							continue;
						XmlDocument formMainOptions = new XmlDocument();
						formMainOptions.Load(s);
						Options.Group formMainOptionsGroup = Options.getGroup(formMainOptions.FirstChild);
						((OptionType)Program.downloadCatchers[fname]).setOptions(Options.GetGroupOptions(formMainOptionsGroup));
					}
					else
					{
						// A name that is not a catcher key must resolve to a type deriving
						// directly from ApplicationSettingsBase; anything else is skipped.
						Type t = Type.GetType(fname);
						if(t == null || t.BaseType != typeof(System.Configuration.ApplicationSettingsBase))
							continue;
						XmlDocument settingsXml = new XmlDocument();
						settingsXml.Load(s);
						try
						{
							// Sets each named property of the Default instance from the element's
							// first child text, converted to the property type, and then calls
							// Save. Any failure abandons that file silently.
							var o = t.GetProperty("Default").GetValue(null, null);
							foreach (XmlNode node in settingsXml.FirstChild.ChildNodes)
							{
								if (node.NodeType == XmlNodeType.Element)
								{
									var p = t.GetProperty(node.Attributes["name"].Value);
									if (p != null)
										p.SetValue(o, Convert.ChangeType(node.ChildNodes[0].InnerText, p.PropertyType), null);
								}
							}
							t.GetMethod("Save").Invoke(o, null);
						}
						catch { }
					}
				}
			}
			Directory.Delete(backupDir, true);
		}

		public static string HtmlDecode(string p)
		{
			return HttpUtility.HtmlDecode(p);
		}

		/// <summary>
		/// Rejects names longer than 240 characters or containing any character the platform
		/// forbids in file names.
		/// </summary>
		public static bool IsValidFilename(string s)
		{
			if (s.Length > 240)
				return false;
			foreach (char c in Path.GetInvalidFileNameChars())
				if (s.Contains(c.ToString()))
					return false;
			return true;
		}

		/// <summary>
		/// Replaces each forbidden character with '_' instead of rejecting the name.
		/// </summary>
		public static string GetValidFilename(string s)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				s = s.Replace(c, '_');
			return s;
		}

		/// <summary>
		/// Privileges are enabled before the Win32Shutdown method is invoked on every
		/// Win32_OperatingSystem instance.
		/// </summary>
		internal static void ShutDown()
		{
			ManagementClass portMan = new ManagementClass("Win32_OperatingSystem");
			portMan.Get();
			portMan.Scope.Options.EnablePrivileges = true;
			ManagementBaseObject parameters = portMan.GetMethodParameters("Win32Shutdown");
			parameters["Flags"] = "1";
			parameters["Reserved"] = "0";
			foreach (ManagementObject manObj in portMan.GetInstances())
				manObj.InvokeMethod("Win32Shutdown", parameters, null);
		}
	}
}
