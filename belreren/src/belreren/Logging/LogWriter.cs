/*
 * Appends a timestamped entry to a daily log file under the Logs folder of the given base
 * directory, but only while logging is enabled in the configuration. A new file first gets a
 * creation header, and errors raised while writing are swallowed.
 */
using libmpv.Extensions;

namespace belreren.Logging
{
	public class LogWriter
	{
		private readonly string _baseDirectory;

		public LogWriter(string baseDirectory)
		{
			_baseDirectory = baseDirectory;
		}

		public void Write(string logMessage)
		{
			if (!AppSettings.ConfigMng.Instance.IsLogging)
			{
				return;
			}
			try
			{
				bool isAppend = false;
				var date = System.DateTime.Now;
				// The date gives one file per local day.
				var path = System.IO.Path.Combine(_baseDirectory, "Logs", "SFLog" + date.ToString("yyyyMMdd") + ".txt");
				System.IO.FileStream stream;
				if (!System.IO.File.Exists(path))
				{
					stream = LogStreamFactory.Create(path);
				}
				else
				{
					isAppend = true;
					stream = LogStreamFactory.Append(path);
				}
				using (var writer = new System.IO.StreamWriter(stream))
				{
					// The header goes only into a file that did not exist before this call.
					if (!isAppend)
					{
						writer.WriteLine("Log file created:{0}", date);
						writer.WriteLine(@"-------------------------------");
						writer.WriteLine();
					}
					writer.WriteLine("Log Info {0}", date);
					writer.WriteLine(logMessage);
					writer.WriteLine(@"-------------------------------");
				}
			}
			catch { }
		}
	}
}
