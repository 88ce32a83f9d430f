namespace ZalviTo
{
    using System;
    using System.Xml;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web;
    using System.Text.RegularExpressions;

    using SQ = ZalviTo.SQL;

    public class NLXml
    {
        /// <summary>
        /// Builds an empty document with an XML declaration and a root element; attributes are
        /// copied by name and value, so XmlAttribute objects from another document can be passed.
        /// </summary>
        public static XmlDocument CreateXmlDocument(string main_element, List<XmlAttribute> add_atributes,
          string nameCreatedAttr, string encoding = "utf-8")
        {
            // Creating the XML declaration part of XML document
            XmlDocument docXml = new XmlDocument();
            XmlDeclaration dec = docXml.CreateXmlDeclaration("1.0", encoding, null);

            // Creating main node
            XmlElement root = docXml.CreateElement(main_element);

            // adding attribute "created" time to the main root
            if (!string.IsNullOrEmpty(nameCreatedAttr))
                root.SetAttribute(nameCreatedAttr, DateTime.Now.ToString());

            // add other atrributes
            if (add_atributes != null)
            {
                foreach (XmlAttribute at in add_atributes)
                {
                    // SetAttribute replaces an existing value, so a later attribute with the same
                    // name, including the created one, wins.
                    root.SetAttribute(at.Name, at.Value);
                }
            }

            // Build the tree ...
            docXml.InsertBefore(dec, docXml.DocumentElement);
            // InsertBefore above ran while DocumentElement was still null, which appends the
            // declaration; appending root afterwards keeps the declaration first.
            docXml.AppendChild(root);

            return docXml;
        }

        public static XmlElement GetFirstElement(XmlElement parent, string tagName)
        {
            if (parent == null) return null;
            if (string.IsNullOrEmpty(tagName)) return null;
            XmlElement ret = null;
            // GetElementsByTagName searches all descendants in document order, not only direct
            // children.
            XmlNodeList nlist = parent.GetElementsByTagName(tagName);
            if (nlist.Count > 0)
            {
                ret = (XmlElement)nlist[0];
            }
            return ret;
        }

        public static string GetXmlElementContent(XmlElement xel, bool withRoot = true)
        {
            if (xel == null) return string.Empty;
            string ret = xel.InnerXml;
            if (withRoot)
            {
                // Rebuilt from the name only, so attributes of xel are dropped: <a x="1"><b/></a>
                // gives "<a><b/></a>".
                ret = string.Format("<{0}>{1}</{0}>", xel.Name, ret);
            }
            return ret;
        }

        public static string GetElementValue(XmlElement xel, string tagName, int index = 0, string defaultSet = "")
        {
            if (xel == null) return defaultSet;
            // Same descendant search; index counts matches in document order.
            XmlNodeList nodes = xel.GetElementsByTagName(tagName);
            if ((nodes == null) || (index >= nodes.Count) || (nodes[index] == null)) return defaultSet;
            return nodes[index].InnerText;
        }
        public static int GetElementValueInt(XmlElement xel, string tagName, int index = 0, int defaultSet = 0)
        {
            if (xel == null) return defaultSet;
            return NLConvs.PInt(GetElementValue(xel, tagName, index), defaultSet);
        }

        public static bool AddXmlAttr(XmlElement node, string id, object val)
        {
            if (node == null) return false;
            if (String.IsNullOrEmpty(id)) return false;
            node.SetAttribute(id, NLConvs.PString(val, string.Empty));
            return true;
        }

        private static bool RegTest(string pattern, string val)
        {
            Regex stat = new Regex(pattern, RegexOptions.IgnoreCase);
            return stat.IsMatch(val);
        }

        public static XmlDocument LoadXmlDoc(string fileName)
        {
            XmlDocument docXml = new XmlDocument();
            // No resolver, so external DTDs and entities are not fetched while loading.
            docXml.XmlResolver = null;
            try
            {
                docXml.Load(fileName);
            }
            catch (Exception ex)
            {
                // Only the message of the inner exception is kept.
                throw new Exception("NLXml.LoadXmlDoc(): chyba pri cteni xml souboru: " + ex.Message);
            }
            return docXml;
        }

        public static string GetAttr(XmlElement xml, string attr, string defaultSet = "")
        {
            if (xml == null) return defaultSet;
            if (String.IsNullOrEmpty(attr)) return defaultSet;
            // A present but empty attribute returns "", not defaultSet; only a missing one falls
            // back.
            attr = xml.HasAttribute(attr) ? xml.GetAttribute(attr) : null;
            if (attr == null)
            {
                attr = defaultSet;
            }
            return attr;
        }

        public static string GetAttrString(XmlElement xml, string attr, string defaultSet = "")
        {
            return NLXml.GetAttr(xml, attr, defaultSet);
        }

        public static int GetAttrInt(XmlElement xml, string attr, int defaultSet = 0)
        {
            // GetAttr gets no default here, so a missing attribute arrives as "" and the
            // converter's defaultSet applies.
            return NLConvs.PInt(NLXml.GetAttr(xml, attr), defaultSet);
        }

        public static byte GetAttrByte(XmlElement xml, string attr, byte defaultSet = 0)
        {
            return NLConvs.PByte(NLXml.GetAttr(xml, attr), defaultSet);
        }

        public static bool GetAttrBool(XmlElement xml, string attr, bool defaultSet = false)
        {
            // GetAttr returns "" rather than null for a missing attribute, so ToLower cannot fail.
            return NLConvs.PBool(NLXml.GetAttr(xml, attr).ToLower(), defaultSet);
        }

        public static float GetAttrFloat(XmlElement xml, string attr, float defaultSet = 0f)
        {
            return NLConvs.PFloat(NLXml.GetAttr(xml, attr), defaultSet);
        }

        public static DateTime GetAttrDateTime(XmlElement xml, string attr, DateTime defaultSet)
        {
            return NLConvs.PDateTime(NLXml.GetAttr(xml, attr), defaultSet);
        }

        /// <summary>
        /// Convert (a part of) the XML document to an ArrayList 2D array: ArrayList -> (row->cols)
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string ArrayList2DToXml(ArrayList list)
        {
            NLSimpleXml xml = new NLSimpleXml();
            if (list == null) return string.Empty;
            object element = null;
            try
            {
                int num = 0;
                // Each inner list becomes element rowN whose value is its column count, with its
                // items as attributes col0, col1, ...; e.g. [[a,b],[c]] gives row0=2 (col0=a,
                // col1=b) and row1=1 (col0=c).
                foreach (ArrayList group in list)
                {
                    xml.AddElement("row" + num.ToString(), group.Count);
                    for (int i = 0; i < group.Count; i++)
                    {
                        element = group[i];
                        if (element == null) element = string.Empty;
                        xml.AddAttribute("col" + i.ToString(), element);
                    }
                    num++;
                }
            }
            catch
            {
                // The foreach throws when an item is not an ArrayList; the whole list is then
                // written again as a single row0.
                xml = new NLSimpleXml();
                try
                {
                    xml.AddElement("row0", list.Count);
                    for (int i2 = 0; i2 < list.Count; i2++)
                    {
                        element = list[i2];
                        if (element == null) element = string.Empty;
                        xml.AddAttribute("col" + i2.ToString(), element);
                    }
                }
                catch
                {
                }
            }
            return xml.ToString();
        }

        /// <summary>
        /// Convert the XML data to regular ArrayList object
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static ArrayList ArrayList2DFromXml(string xml)
        {
            ArrayList ret = new ArrayList();
            NLSimpleXml ncfg = new NLSimpleXml(xml);
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            // LoadXml throws on malformed input; nothing here catches it.
            xd.LoadXml(xml);
            XmlElement xel = xd.DocumentElement;
            if (xel == null) return ret;

            XmlElement lr1 = null;
            object je = null;
            // Read all rows
            XmlNodeList xr1 = xel.ChildNodes;
            for (int a = 0; a < xr1.Count; a++)
            {
                // Every child of the root must be an element, or this cast throws.
                lr1 = (XmlElement)xr1[a];
                ArrayList ar1 = new ArrayList();
                // Read all columns in a row
                int num = NLConvs.PInt(lr1.InnerText, 0);
                for (int i = 0; i < num; i++)
                {
                    je = lr1.GetAttribute("col" + i.ToString());
                    // All values come back as strings, whatever type was written.
                    ar1.Add(je);
                }
                ret.Add(ar1);
            }
            return ret;
        }

        /// <summary>
        /// Convert the string[] array to XML document
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string StringArrayToXml(string[] list)
        {
            NLSimpleXml xml = new NLSimpleXml();
            if (list == null) return string.Empty;
            try
            {
                int i = 0;
                foreach (string s1 in list)
                {
                    xml.AddElement("row" + i.ToString(), NLConvs.PString(s1, string.Empty));
                    i++;
                }
            }
            catch
            {
            }
            return xml.ToString();
        }

        /// <summary>
        /// Convert the XML data to regular string[]
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static string[] StringArrayFromXml(string xml)
        {
            NLListString ret = new NLListString();
            NLSimpleXml ncfg = new NLSimpleXml(xml);
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.LoadXml(xml);
            XmlElement xel = xd.DocumentElement;
            if (xel == null) return ret.ToArray();

            XmlElement lr1 = null;
            // Read all rows
            XmlNodeList xr1 = xel.ChildNodes;
            // Rows are read in document order, one string per child element.
            for (int a = 0; a < xr1.Count; a++)
            {
                lr1 = (XmlElement)xr1[a];
                ret.Add(lr1.InnerText);
            }
            return ret.ToArray();
        }

    }
}
