/*
 * Declares, under a fixed COM interface GUID, the two report-calling operations: one returning a
 * status and message text, one also returning output data.
 */
using System;
using System.Runtime.InteropServices;

namespace YGStatementLib
{
    [Guid("121C7560-F7E7-4bdd-8631-8083B78F83BD")]
    public interface IStatementLib
    {
        bool CallStatementFunc(string sPath, string sFuncName, string sParamentXML, out string sError);

        /// <summary>
        /// 带参数传出
        /// </summary>
        bool CallStatementNewFunc(string sPath, string sFuncName, string sParamentXML, out string Param, out string sError);
    }
}
