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

		/// <summary>
		/// Nothing is written while logging is off, and any I/O failure is swallowed so callers
		/// never see it.
		/// </summary>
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
				System.IO.FileStream fs;
				if (!System.IO.File.Exists(path))
				{
					fs = LogStreamFactory.Create(path);
				}
				else
				{
					isAppend = true;
					fs = LogStreamFactory.Append(path);
				}
				using (var m_streamWriter = new System.IO.StreamWriter(fs))
				{
					if (!isAppend)
					{
						m_streamWriter.WriteLine("Log file created:{0}", date);
						m_streamWriter.WriteLine(@"-------------------------------");
						m_streamWriter.WriteLine();
					}
					m_streamWriter.WriteLine("Log Info {0}", date);
					m_streamWriter.WriteLine(logMessage);
					m_streamWriter.WriteLine(@"-------------------------------");
				}
			}
			catch { }
		}
	}
}
