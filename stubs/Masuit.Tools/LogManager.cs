// Stand-in for Masuit.Tools' logging (no registry here serves it): LogManager.Error writes to
// logs/<date>.log under the program's directory. See README.md.
using System;
using System.IO;

namespace Masuit.Tools.Logging
{
    public static class LogManager
    {
        private static readonly object FileLock = new object();

        public static void Error(Exception exception)
        {
            var directory = Path.Combine(AppContext.BaseDirectory, "logs");
            lock (FileLock)
            {
                Directory.CreateDirectory(directory);
                File.AppendAllText(Path.Combine(directory, $"{DateTime.Now:yyyy-MM-dd}.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [Error] {exception}{Environment.NewLine}");
            }
        }
    }
}
