using System.Xml;

namespace Tool
{
    /// <summary>
    /// XML读取
    /// </summary>
    public class XmlReaderHelper
    {
        private static XmlDocument xmlDoc = new XmlDocument();

        /// <summary>
        /// 加载XML文件
        /// </summary>
        public static void LoadXml(string filePath)
        {
            xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
        }

        /// <summary>
        /// 获取根节点
        /// </summary>
        public static XmlElement GetXmlDocumentRoot()
        {
            return xmlDoc.DocumentElement;
        }

        /// <summary>
        /// 节点元素转为节点
        /// </summary>
        public static XmlNode ExchangeNodeElement(XmlElement element)
        {
            return element;
        }
    }
}
