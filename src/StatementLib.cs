/*
 * Exposes report calls to COM clients by loading the report assembly from a caller-given folder at
 * run time and invoking its entry method through reflection. CallStatementFunc logs its arguments,
 * loads the assembly, invokes CallSMFunction on a fresh instance and returns that method's
 * boolean, passing the callee's fourth, output argument back as text. Any exception becomes a
 * detailed message instead. CallStatementNewFunc wraps it and moves that text to a separate output
 * on success. RegisterFunction runs at COM registration and points the class's registry CodeBase
 * values at this assembly.
 */
using System;
using System.Reflection;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using PrileVex.Finance.Common;

namespace YGStatementLib
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(StatementLib_Events))]
    [Guid("F4E3E707-717B-4aa6-B45F-9879A9DCBB32")]
    public class StatementLib : IStatementLib
    {
        [DllImport("msvcr70.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _controlfp(int n, int mask);

        public StatementLib()
        {
        }

        /// <summary>
        /// 调用报表方法
        /// </summary>
        /// <param name="sPath">模块所在路径</param>
        /// <param name="sFuncName">方法名称</param>
        /// <param name="sParamentXML">参数XML</param>
        /// <param name="sError">传出参数</param>
        /// <returns>True 表示调用成功 False表示调用失败</returns>
        public bool CallStatementFunc(string sPath, string sFuncName, string sParamentXML, out string sError)
        {
            // Declared outside the try so the catch can report which path was attempted; it stays
            // empty if the failure comes before the path is built.
            String FileStr = string.Empty;
            try
            {
                //App配置路径
                PrileVex.Finance.Common.TConfigInfo.ApplicationPath = PrileVex.Finance.Common.TConfigInfo.GetAssemblyPath;
                //控制日志文件大小
                MsgBox.CheckLogFile(TConfigInfo.ApplicationPath + "\\取数日志文件.Txt", 1024*1024);
                MsgBox.WriteMsgFile(TConfigInfo.ApplicationPath + "\\取数日志文件.Txt", "------------ERP外部调用报表--------------");
                MsgBox.WriteMsgFile(TConfigInfo.ApplicationPath + "\\取数日志文件.Txt", "参数sPath为："+sPath);
                MsgBox.WriteMsgFile(TConfigInfo.ApplicationPath + "\\取数日志文件.Txt", "参数sFuncName为："+sFuncName);
                MsgBox.WriteMsgFile(TConfigInfo.ApplicationPath + "\\取数日志文件.Txt", "参数sParamentXML为：" + sParamentXML);
                MsgBox.WriteMsgFile(TConfigInfo.ApplicationPath + "\\取数日志文件.Txt", "CurrFilePaht当前调用路径:" + System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                sError = "";
                // Only the folder comes from the caller and the file name is fixed, e.g. sPath
                // C:\Rpt gives C:\Rpt\PrileVex.Finance.Client.Statement.dll.
                FileStr = Path.Combine(sPath, "PrileVex.Finance.Client.Statement.dll");
                if (!File.Exists(FileStr))
                {
                    sError = "没有找到对应的报表文件! \r\n 报表文件名称为：" + FileStr;
                    return false;
                }
                //加载DLL :PrileVex.Finance.Client.Statement.dll
                Assembly DLL = Assembly.LoadFrom(FileStr);
                //根据类型创建对象
                Type Type_TCallSMFuctionProtalCtrl = DLL.GetType("PrileVex.Finance.Client.Statement.TCallSMFuctionProtalCtrl", true);
                //调用函数
                MethodInfo methodInfo = Type_TCallSMFuctionProtalCtrl.GetMethod("CallSMFunction");
                // The four slots match the callee's parameters; slot 3 starts null and is meant to
                // be filled by the callee as its output argument, which reflection writes back
                // into this array after the call.
                object[] par = new object[4];
                par[0] = sPath;
                par[1] = sFuncName;
                par[2] = sParamentXML;
                // A new instance is created for every call, so no state carries over between
                // calls. If GetMethod found no such method, Invoke on null throws and the catch
                // reports it.
                bool bSuccess = Convert.ToBoolean(methodInfo.Invoke(Activator.CreateInstance(Type_TCallSMFuctionProtalCtrl), par));
                if (!bSuccess)
                {
                    // If the callee left slot 3 null, ToString throws here and the catch turns it
                    // into a failure message.
                    sError = par[3].ToString();
                    return false;
                }
                else
                {
                    // On success the same output carries the callee's result text, which
                    // CallStatementNewFunc relies on.
                    sError = par[3].ToString();
                    return true;
                }
            }
            catch (Exception ert)
            {
                StringBuilder errStr = new StringBuilder();
                errStr.AppendFormat("调用报表模块失败，原因：{0}", System.Environment.NewLine);
                errStr.AppendFormat("Message:{0}{1}", ert.Message, System.Environment.NewLine);
                errStr.AppendFormat("Source:{0}{1}", ert.Source, System.Environment.NewLine);
                errStr.AppendFormat("StackTrace:{0}{1}", ert.StackTrace, System.Environment.NewLine);
                errStr.AppendFormat("CurrFilePaht当前调用路径:{0}", System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                // Exceptions thrown inside the invoked method reach here wrapped by reflection, so
                // the inner exception holds the actual cause.
                if (ert.InnerException != null)
                {
                    errStr.AppendFormat("InnerException Message:{0}{1}", ert.InnerException.Message, System.Environment.NewLine);
                    errStr.AppendFormat("InnerException Source:{0}{1}", ert.InnerException.Source, System.Environment.NewLine);
                    errStr.AppendFormat("InnerExcepton StackTrace:{0}{1}", ert.InnerException.StackTrace, System.Environment.NewLine);
                }
                errStr.AppendFormat("FileStr = {0}", FileStr);
                sError = errStr.ToString();
                return false;
            }
        }

        /// <summary>
        /// 带参数传出
        /// </summary>
        public bool CallStatementNewFunc(string sPath, string sFuncName, string sParamentXML, out string Param, out string sError)
        {
            Param = "";
            sError = "";
            // On failure Param stays empty and sError keeps the error text.
            if (!CallStatementFunc(sPath, sFuncName, sParamentXML, out sError))
            {
                return false;
            }
            else
            {
                // On success the underlying output is result data rather than an error, so it
                // moves to Param and sError is cleared.
                Param = sError;
                sError = "";
                return true;
            }
        }


        #region COM组件注册

        /// <summary>
        /// Runs during COM registration of the assembly; it only corrects keys that already exist
        /// and creates none.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterFunction(Type type)
        {
            // Any failure is swallowed so registration itself continues; keys opened before the
            // failure are then left unclosed.
            try
            {
              
                // The path is built from the class GUID in upper case inside braces; if the key is
                // absent nothing is changed.
                RegistryKey regKey = Registry.ClassesRoot.OpenSubKey("CLSID\\{" + type.GUID.ToString().ToUpper() + "}\\InprocServer32", RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (regKey == null)
                    return;

                string codeBase = (string)regKey.GetValue("CodeBase");
                string thisCodeBase = type.Assembly.CodeBase;
                // The comparison ignores case, so a stored path that differs only in letter case
                // is left as it is.
                if (string.IsNullOrEmpty(codeBase) || string.Compare(codeBase, thisCodeBase, true) != 0)
                {
                  
                    regKey.SetValue("CodeBase", thisCodeBase);
                }

                // The version-named subkey, when present, gets the same CodeBase check and update.
                RegistryKey subKey = regKey.OpenSubKey("1.0.0.0", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (subKey != null)
                {
                    
                    codeBase = (string)subKey.GetValue("CodeBase");
                    thisCodeBase = type.Assembly.CodeBase;
                    if (string.IsNullOrEmpty(codeBase) || string.Compare(codeBase, thisCodeBase, true) != 0)
                    {
                       
                        subKey.SetValue("CodeBase", thisCodeBase);
                    }
                    subKey.Close();
                }
                regKey.Close();
            }
            catch (System.Exception)
            {
              
            }

        }
        #endregion
    }
}
