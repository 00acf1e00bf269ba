/*
 * Keeps a plain-text log: CheckLogFile empties the file once it passes a byte limit, and
 * WriteMsgFile appends one timestamped line. Checking before each write keeps the log near that
 * size.
 */
using System;
using System.IO;

namespace PrileVex.Finance.Common
{
    /// <summary>
    /// 日志文件
    /// </summary>
    public class MsgBox
    {
        /// <summary>
        /// 控制日志文件大小：超过 iMaxSize 字节时清空重新记录
        /// </summary>
        public static void CheckLogFile(string sFile, int iMaxSize)
        {
            FileInfo fileInfo = new FileInfo(sFile);
            // A missing file is skipped, and a file of exactly iMaxSize bytes is kept.
            if (fileInfo.Exists && fileInfo.Length > iMaxSize)
            {
                File.WriteAllText(sFile, string.Empty);
            }
        }

        /// <summary>
        /// 写一行日志：时间和内容，文件不存在时创建
        /// </summary>
        public static void WriteMsgFile(string sFile, string sMsg)
        {
            File.AppendAllText(sFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sMsg + Environment.NewLine);
        }
    }
}
