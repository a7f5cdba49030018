/*
 * Appends timestamped lines to a daily GB2312 log file in a Finance_Log folder under
 * MideVelParm.FileDir. When FileDir is an empty string, it is first set to the current directory.
 * Before each write, files in that folder that are too large or too old are deleted. Any exception
 * during cleanup or writing is swallowed, so callers never see a logging failure.
 */
using System;
using System.IO;
using System.Text;

namespace midevel
{
	public class MideVelLog
	{
		/// <summary>
		/// errorMethod is appended straight after the message with no separator.
		/// </summary>
		public static void WriteLog(string str, string errorMethod = "", Exception ex = null)
		{
			if (MideVelParm.FileDir == "")
			{
				MideVelParm.FileDir = Environment.CurrentDirectory;
			}
			string logDir = MideVelParm.FileDir + "\\Finance_Log";
			try
			{
				MideVelLog.DeleteFiles(logDir);
				DirectoryInfo directoryInfo = Directory.CreateDirectory(logDir);
				if (!directoryInfo.Exists)
				{
					directoryInfo.Create();
				}
				StreamWriter streamWriter = new StreamWriter(logDir + string.Format("\\财务接口{0}.log", DateTime.Now.ToString("yyyyMMdd")), true, Encoding.GetEncoding("gb2312"));
				// Prefix example: 2024-01-05 09:03:07 042 followed by three spaces, then the
				// message.
				str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff   ") + str + errorMethod;
				streamWriter.WriteLine(str);
				streamWriter.Flush();
				streamWriter.Close();
			}
			catch
			{
			}
		}

		private static void DeleteFiles(string filePath)
		{
			DirectoryInfo directoryInfo = Directory.CreateDirectory(filePath);
			if (directoryInfo.Exists)
			{
				FileInfo[] files = directoryInfo.GetFiles();
				foreach (FileInfo fileInfo in files)
				{
					// Integer division rounds down. A 2,097,152-byte file gives 2, which is
					// greater than 1, so it is deleted. A 1,900,000-byte file gives 1 and is kept.
					// The current day's log is removed as well once it reaches this size.
					if (fileInfo.Length / 1024L / 1024L > 1L)
					{
						fileInfo.Delete();
					}
					if (fileInfo.CreationTime < DateTime.Now.AddDays(-15.0))
					{
						fileInfo.Delete();
					}
				}
			}
		}
	}
}
