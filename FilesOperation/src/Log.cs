/*
 * Writes exceptions, and lists of progress lines, as timestamped text appended to one file per day
 * under a Log folder beside the program. All callers share one instance from GetIns. A single
 * static lock guards both the creation of that instance and every file write, so concurrent calls
 * in this process append their blocks one after another. Any failure while writing is swallowed.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace FilesOperation
{
    /// <summary>
    /// 日志：错误日志写入程序目录下 Log\Error，过程日志写入 Log\Readme\文件名，每天一个文件
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 日志类别
        /// </summary>
        public enum LogType
        {
            TYPE_SOFTWAREERROR,
            TYPE_STARTSEQUENCE,
            Controls,
            Both,
            Business,
            系统异常,
            FunctionError,
            SQLError,
            MsgSend,
            Serial
        }

        private static Log ins;
        private static readonly object locker = new object();

        public static Log GetIns()
        {
            lock (locker)
            {
                if (ins == null)
                {
                    ins = new Log();
                }
                return ins;
            }
        }

        /// <summary>
        /// 写错误日志
        /// </summary>
        public void WriteErrorLog(Exception ex, LogType type = LogType.TYPE_SOFTWAREERROR)
        {
            StringBuilder sb = new StringBuilder();
            // The first line holds a millisecond timestamp, the category in brackets, the
            // exception type's full name and its message; Source and the stack trace follow only
            // when they are present.
            sb.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + ex.GetType().FullName + ": " + ex.Message);
            if (!string.IsNullOrEmpty(ex.Source))
            {
                sb.AppendLine("Source: " + ex.Source);
            }
            if (!string.IsNullOrEmpty(ex.StackTrace))
            {
                sb.AppendLine(ex.StackTrace);
            }
            Write("Error", sb.ToString());
        }

        /// <summary>
        /// 写过程日志，每行一条；不给文件名时以日志类别为文件名
        /// </summary>
        public void WriteReadmeLog(IList texts, LogType type, string fileName = null)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object text in texts)
            {
                // Each line is stamped as it is built, so a long list can show slightly different
                // times.
                sb.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + text);
            }
            // With no file name the category becomes the folder name; for example, Serial goes
            // under Log\Readme\Serial.
            Write(Path.Combine("Readme", fileName ?? type.ToString()), sb.ToString());
        }

        /// <summary>
        /// 追加到当天的日志文件；写日志失败不再抛出，以免掩盖调用处的异常
        /// </summary>
        private void Write(string dir, string text)
        {
            lock (locker)
            {
                try
                {
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", dir);
                    Directory.CreateDirectory(folder);
                    // The file name is the current local day, so a new file starts at midnight;
                    // UTF-8 text is appended, and the file is created if it does not exist.
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), text, Encoding.UTF8);
                }
                catch { }
            }
        }
    }
}
