using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace quaravel.WeChat.Core.Util
{
    public static class ConfigXML
    {
        /// <summary>
        /// The text of each node the XPath selects, or its attribute attributeName when attribute
        /// is true.
        /// </summary>
        public static List<string> ReadNode(string path, string xpath, bool attribute, string attributeName)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document.SelectNodes(xpath).Cast<XmlNode>()
                .Select(t => attribute ? t.Attributes[attributeName]?.Value : t.InnerText)
                .Where(t => t != null).ToList();
        }
    }
}
