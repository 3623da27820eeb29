using FuncLib.PublicService;
using System;
using System.IO;

namespace quaravel.WeChat.Core.Util.Outlog
{
    public static class Outlog
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Appends a timed line to the day's file of the work log folder.
        /// </summary>
        public static void OutWorkLog(string msg)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(PathService.WorkLogPath);
                File.AppendAllText(Path.Combine(PathService.WorkLogPath, DateTime.Now.ToString("yyyy-MM-dd") + ".txt"),
                    string.Format("{0:HH:mm:ss}   {1}{2}", DateTime.Now, msg, Environment.NewLine));
            }
        }
    }
}
