/*
 * Passes the first three command-line arguments as path, function name and parameter XML to
 * CallStatementNewFunc, then prints its success flag, Param and sError.
 */
using System;
using YGStatementLib;

namespace Example
{
    /// <summary>
    /// 像 COM 客户端那样调用：Example.exe sPath sFuncName sParamentXML
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            IStatementLib statementLib = new StatementLib();
            string Param;
            string sError;
            // With fewer than three arguments, indexing args throws here before the library is
            // called.
            bool b = statementLib.CallStatementNewFunc(args[0], args[1], args[2], out Param, out sError);
            Console.WriteLine(b);
            Console.WriteLine("Param: " + Param);
            Console.WriteLine("sError: " + sError);
        }
    }
}
