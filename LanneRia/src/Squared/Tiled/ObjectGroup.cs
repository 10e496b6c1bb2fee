using System.Collections.Generic;
using System.Xml;

namespace Squared.Tiled
{
    /// <summary>
    /// A named group of objects, keyed by object name
    /// </summary>
    public class ObjectGroup
    {
        public string Name;

        /// <summary>
        /// A repeated name is kept under "name#2", "name#3"... and an unnamed object under "",
        /// while Object.Name keeps what the map says ("" for unnamed ones).
        /// </summary>
        public SortedList<string, Object> Objects = new SortedList<string, Object>();

        internal static ObjectGroup Load(XmlReader reader)
        {
            var result = new ObjectGroup();
            result.Name = reader.GetAttribute("name");

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "object")
                {
                    using (var subtree = reader.ReadSubtree())
                    {
                        subtree.Read();
                        Object item = Object.Load(subtree);
                        if (item.Name == null)
                            item.Name = "";
                        string key = item.Name;
                        for (int i = 2; result.Objects.ContainsKey(key); i++)
                            key = item.Name + "#" + i;
                        result.Objects.Add(key, item);
                    }
                }
            }
            return result;
        }
    }
}
