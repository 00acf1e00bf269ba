using System;
using System.IO;
using Microsoft.Win32;
using PrileVex.Finance.Common;
using Xunit;
using YGStatementLib;

namespace YGStatementLib.Tests
{
    /// <summary>
    /// 所有测试在一个类中顺序运行：它们共用同一个日志文件和注册表键
    /// </summary>
    public class StatementLibTests
    {
        private const string ClsidKey = "CLSID\\{F4E3E707-717B-4AA6-B45F-9879A9DCBB32}";

        [Fact]
        public void RegisterFunction_RewritesStaleCodeBase_AndCreatesNoKey()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(ClsidKey, false);
            StatementLib.RegisterFunction(typeof(StatementLib));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(ClsidKey));

            try
            {
                using (RegistryKey regKey = Registry.ClassesRoot.CreateSubKey(ClsidKey + "\\InprocServer32"))
                {
                    regKey.SetValue("CodeBase", "file:///old/YGStatementLib.dll");
                    regKey.CreateSubKey("1.0.0.0").SetValue("CodeBase", "file:///old/YGStatementLib.dll");
                }
                StatementLib.RegisterFunction(typeof(StatementLib));

                string thisCodeBase = typeof(StatementLib).Assembly.CodeBase;
                using (RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(ClsidKey + "\\InprocServer32"))
                {
                    Assert.Equal(thisCodeBase, regKey.GetValue("CodeBase"));
                    Assert.Equal(thisCodeBase, regKey.OpenSubKey("1.0.0.0").GetValue("CodeBase"));
                }
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(ClsidKey, false);
            }
        }

        [Fact]
        public void CallStatementFunc_WithoutModule_FailsAndLogsAfterResettingOversizedLog()
        {
            string sLogFile = TConfigInfo.GetAssemblyPath + "\\取数日志文件.Txt";
            File.WriteAllText(sLogFile, "OLD" + new string('x', 1024 * 1024));
            string sPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string sError;

            bool b = new StatementLib().CallStatementFunc(sPath, "GetReport", "<Param/>", out sError);

            Assert.False(b);
            Assert.Contains("没有找到对应的报表文件!", sError);
            Assert.Contains(Path.Combine(sPath, "PrileVex.Finance.Client.Statement.dll"), sError);
            string sLog = File.ReadAllText(sLogFile);
            Assert.Contains("参数sFuncName为：GetReport", sLog);
            Assert.DoesNotContain("OLD", sLog);
        }
    }
}
