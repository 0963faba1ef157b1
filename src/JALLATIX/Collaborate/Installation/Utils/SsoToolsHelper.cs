/*
 * Loads an XML file into a dictionary of T nodes: the node matched by the rootName XPath under key
 * rootName, then every element child of the elementPath node, keyed by its tag name.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class SsoToolsHelper
    {
        /// <summary>
        /// 读取 XML 文件：返回 elementPath 节点下的子元素（按名称），以及 rootName 对应的根节点
        /// </summary>
        public static Dictionary<string, T> GetElements<T>(string xmlPath, string rootName, string elementPath) where T : XmlNode
        {
            var document = new XmlDocument();
            document.Load(xmlPath);
            var elements = new Dictionary<string, T>();
            // A missing root is stored as null.
            elements[rootName] = (T)document.SelectSingleNode(rootName);
            XmlNode parent = document.SelectSingleNode(elementPath);
            if (parent != null)
            {
                foreach (XmlNode child in parent.ChildNodes)
                {
                    // Later children with the same name, including one named like rootName,
                    // overwrite earlier entries.
                    if (child is T node && child.NodeType == XmlNodeType.Element)
                        elements[child.Name] = node;
                }
            }
            return elements;
        }
    }
}
