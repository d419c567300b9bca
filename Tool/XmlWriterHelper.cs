using System.Xml;

namespace Tool
{
    /// <summary>
    /// XML写入，CreateRootElement 新建文档
    /// </summary>
    public class XmlWriterHelper
    {
        private static XmlDocument xmlDoc = new XmlDocument();

        /// <summary>
        /// 新建文档并创建根节点
        /// </summary>
        public static XmlElement CreateRootElement(string name)
        {
            xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement(name);
            xmlDoc.AppendChild(root);
            return root;
        }

        /// <summary>
        /// 创建带文本的节点
        /// </summary>
        public static XmlElement CreateElement(string name, string text)
        {
            XmlElement element = xmlDoc.CreateElement(name);
            element.InnerText = text;
            return element;
        }

        /// <summary>
        /// 给节点加属性
        /// </summary>
        public static void AppendAttributeToElement(XmlElement element, string name, string value)
        {
            element.SetAttribute(name, value);
        }

        /// <summary>
        /// 添加子节点
        /// </summary>
        public static void AppendChild(XmlElement parent, XmlNode child)
        {
            parent.AppendChild(child);
        }

        /// <summary>
        /// 在根节点前加XML声明
        /// </summary>
        public static void CreateXmlDeclaration(string version, string encoding, string standalone)
        {
            XmlDeclaration declaration = xmlDoc.CreateXmlDeclaration(version, encoding, standalone);
            xmlDoc.InsertBefore(declaration, xmlDoc.DocumentElement);
        }

        /// <summary>
        /// 保存XML
        /// </summary>
        public static void SavaXml(string filePath)
        {
            xmlDoc.Save(filePath);
        }
    }
}
