// Stand-in for the maker's CTApplicationLogging: a named logger that appends its lines to
// <name>.log in the user's local application data folder.
using System;
using System.IO;

namespace CTApplicationLogging
{
	public class CTApplicationLogger
	{
		private readonly string file;

		private CTApplicationLogger(string name)
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
			// Mono does not create the folder for SpecialFolderOption.Create
			Directory.CreateDirectory(folder);
			file = Path.Combine(folder, name + ".log");
		}

		public static CTApplicationLogger newCTApplicationLogger(string name)
		{
			return new CTApplicationLogger(name);
		}

		public void Info(string message)
		{
			Write("INFO  " + message);
		}

		public void Error(string message, Exception exception)
		{
			Write("ERROR " + message + Environment.NewLine + exception);
		}

		private void Write(string line)
		{
			lock (this)
			{
				File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line + Environment.NewLine);
			}
		}
	}
}
