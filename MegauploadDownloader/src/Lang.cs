using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Megaupload_Downloader
{
	/// <summary>
	/// The texts of one language, read from lang\NAME.lang beside the exe: one "key=value" a line,
	/// '#' starts a comment and "\n" in a value is a line break.
	/// </summary>
	public class Lang
	{
		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
		public readonly string Name;

		public Lang(string name)
		{
			Name = name;
			string file = Program.appPath + "lang" + Path.DirectorySeparatorChar + name + ".lang";
			if (!File.Exists(file))
				return;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq < 1)
					continue;
				texts[line.Remove(eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
		}

		// A key the language lacks shows as itself.
		public string this[string key]
		{
			get
			{
				string text;
				return texts.TryGetValue(key, out text) ? text : key;
			}
		}
	}
}
