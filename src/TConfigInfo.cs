using System;
using System.IO;

namespace PrileVex.Finance.Common
{
    /// <summary>
    /// 配置信息
    /// </summary>
    public class TConfigInfo
    {
        /// <summary>
        /// App配置路径
        /// </summary>
        public static string ApplicationPath { get; set; }

        /// <summary>
        /// 本程序集所在的文件夹，末尾不带分隔符
        /// The folder of this assembly's CodeBase, so the log lies beside the registered library
        /// even when the host shadow-copies it.
        /// </summary>
        public static string GetAssemblyPath
        {
            get
            {
                return Path.GetDirectoryName(new Uri(typeof(TConfigInfo).Assembly.CodeBase).LocalPath);
            }
        }
    }
}
