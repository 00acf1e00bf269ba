// 替身：财务客户端报表模块 PrileVex.Finance.Client.Statement.dll 在此无法获得，这是一个简单的替身。
// Stand-in for the finance client's report module, which can't be had here: it echoes the function name
// and the parameters of sParamentXML, so that StatementLib runs end to end.
using System.Text;
using System.Xml;

namespace PrileVex.Finance.Client.Statement
{
    public class TCallSMFuctionProtalCtrl
    {
        /// <summary>
        /// 结果为 方法名称:名称=值;…，取自参数XML根节点下的每个子元素
        /// </summary>
        public bool CallSMFunction(string sPath, string sFuncName, string sParamentXML, out string sResult)
        {
            //参数XML格式错误时抛出异常
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sParamentXML);
            if (string.IsNullOrEmpty(sFuncName))
            {
                sResult = "方法名称为空! sFuncName is empty.";
                return false;
            }
            StringBuilder result = new StringBuilder(sFuncName + ":");
            foreach (XmlElement element in doc.DocumentElement.SelectNodes("*"))
            {
                result.Append(element.Name + "=" + element.InnerText + ";");
            }
            sResult = result.ToString();
            return true;
        }
    }
}
