using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;

namespace Megaupload_Downloader
{
	/// <summary>
	/// A link resolver for one file host, loaded from the plugins folder.
	/// </summary>
	public interface DwnPlugin
	{
		string server { get; }
		/// <summary>
		/// { link to fetch or "broken", post data or "\n"+cookies, seconds to wait, file name, body }
		/// </summary>
		string[] catchLink(string url, string tempDir);
		bool isValid(string url);
		Socket resume(long downloaded, string url, string tempDir);
		bool canResume { get; }
		bool multiDownload { get; }
		Type captchaCatcher { set; }
	}

	/// <summary>
	/// A plugin with options shown in the Options dialog.
	/// </summary>
	public interface OptionType
	{
		string getOptions();
		void setOptions(Dictionary<string, object> options);
	}

	public interface IconType
	{
		Image icon { get; }
	}

	/// <summary>
	/// A plugin that tells what it is waiting on while it resolves a link.
	/// </summary>
	public interface AsyncStateReporter
	{
		string State { get; set; }
	}

	public class DownloadLimitExceededException : Exception
	{
		public readonly int RestartIn;

		public DownloadLimitExceededException(int seconds)
		{
			RestartIn = seconds;
		}
	}

	public class NoServerAnswerException : Exception { }

	public class ConnectionException : Exception { }
}
