using System;
using System.Collections.Generic;
using System.Drawing;

namespace Megaupload_Downloader
{
	/// <summary>
	/// The kind of a file, told by its extension.
	/// </summary>
	public class MIME
	{
		public enum Kind
		{
			Video,
			Audio,
			Image,
			Archive,
			File,
			Document,
			Program
		}

		// Blank art, one per kind.
		public static readonly Image[] mimeImages = Array.ConvertAll((Kind[])Enum.GetValues(typeof(Kind)), k => (Image)new Bitmap(70, 70));

		private static readonly Dictionary<string, Kind> kinds = new Dictionary<string, Kind>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".flv", Kind.Video }, { ".avi", Kind.Video }, { ".mp4", Kind.Video }, { ".mkv", Kind.Video }, { ".wmv", Kind.Video },
			{ ".mp3", Kind.Audio }, { ".wav", Kind.Audio }, { ".ogg", Kind.Audio }, { ".wma", Kind.Audio },
			{ ".jpg", Kind.Image }, { ".png", Kind.Image }, { ".gif", Kind.Image }, { ".bmp", Kind.Image },
			{ ".zip", Kind.Archive }, { ".rar", Kind.Archive }, { ".7z", Kind.Archive }, { ".gz", Kind.Archive },
			{ ".txt", Kind.Document }, { ".pdf", Kind.Document }, { ".doc", Kind.Document },
			{ ".exe", Kind.Program }, { ".msi", Kind.Program }
		};

		public Kind Type = Kind.File;

		public static MIME GetMime(string fileName)
		{
			MIME mime = new MIME();
			Kind kind;
			int dot = (fileName ?? "").LastIndexOf('.');
			if (dot >= 0 && kinds.TryGetValue(fileName.Substring(dot), out kind))
				mime.Type = kind;
			return mime;
		}
	}
}
