/*
 * Exercises StatementLib under xUnit: registry rewriting by RegisterFunction, the failure and log
 * reset when the report module dll is missing, and how the module's answers, false results and
 * exceptions come back through the out parameters. Each test builds its own StatementLib. The
 * expected answers follow the module's format: the function name, a colon, then name=value; for
 * each child of the parameter root.
 */
using System;
using System.IO;
using System.Xml;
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
        private const string ParamXml = "<Param><Year>2026</Year><Month>12</Month></Param>";
        /// <summary>
        /// Text the module returns with false for an empty sFuncName; the tests expect it passed
        /// through unchanged as sError.
        /// </summary>
        private const string ModuleFalseText = "方法名称为空! sFuncName is empty.";

        // 报表模块替身的 dll 在测试程序旁边；xunit 会影子复制程序集，所以用 BaseDirectory
        private static readonly string sModulePath = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void RegisterFunction_RewritesStaleCodeBase_AndCreatesNoKey()
        {
            // Clears any leftover key first; false stops DeleteSubKeyTree from throwing when the
            // key is absent.
            Registry.ClassesRoot.DeleteSubKeyTree(ClsidKey, false);
            StatementLib.RegisterFunction(typeof(StatementLib));
            // With no existing key, RegisterFunction must not create one.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(ClsidKey));

            try
            {
                using (RegistryKey regKey = Registry.ClassesRoot.CreateSubKey(ClsidKey + "\\InprocServer32"))
                {
                    regKey.SetValue("CodeBase", "file:///old/YGStatementLib.dll");
                    // Stale CodeBase values at both the InprocServer32 key and its version subkey,
                    // so both levels must be rewritten to this assembly's CodeBase.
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
                // Runs even when an assertion fails, so the next run starts without the key.
                Registry.ClassesRoot.DeleteSubKeyTree(ClsidKey, false);
            }
        }

        [Fact]
        public void CallStatementFunc_WithoutModule_FailsAndLogsAfterResettingOversizedLog()
        {
            // GetAssemblyPath has no trailing separator, hence the backslash before the log file
            // name.
            string sLogFile = TConfigInfo.GetAssemblyPath + "\\取数日志文件.Txt";
            // Large enough that the library's size check is expected to empty the file before
            // logging; the missing OLD later proves the reset.
            File.WriteAllText(sLogFile, "OLD" + new string('x', 1024 * 1024));
            // A new random folder name under the temp path that does not exist, so no module dll
            // can be found there.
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

        [Fact]
        public void CallStatementFunc_ReturnsModuleAnswer()
        {
            string sError;
            Assert.True(new StatementLib().CallStatementFunc(sModulePath, "GetReport", ParamXml, out sError));
            Assert.Equal("GetReport:Year=2026;Month=12;", sError);

            Assert.False(new StatementLib().CallStatementFunc(sModulePath, "", ParamXml, out sError));
            Assert.Equal(ModuleFalseText, sError);
        }

        [Fact]
        public void CallStatementFunc_WhenModuleThrows_ReportsInnerException()
        {
            // Takes the parser's own message for the unclosed element, so the assertion does not
            // depend on its wording.
            string sXmlError = Assert.Throws<XmlException>(() => new XmlDocument().LoadXml("<Param>")).Message;
            string sError;

            Assert.False(new StatementLib().CallStatementFunc(sModulePath, "GetReport", "<Param>", out sError));
            Assert.Contains("InnerException Message:" + sXmlError, sError);
        }

        [Fact]
        public void CallStatementNewFunc_PutsResultInParam()
        {
            string Param;
            string sError;
            Assert.True(new StatementLib().CallStatementNewFunc(sModulePath, "GetReport", ParamXml, out Param, out sError));
            Assert.Equal("GetReport:Year=2026;Month=12;", Param);
            // On success sError is empty, and on failure Param is empty rather than null.
            Assert.Equal("", sError);

            Assert.False(new StatementLib().CallStatementNewFunc(sModulePath, "", ParamXml, out Param, out sError));
            Assert.Equal("", Param);
            Assert.Equal(ModuleFalseText, sError);
        }
    }
}
