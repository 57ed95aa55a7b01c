using cz.belletix.LibOpenXML.DocxElement;
using System.Xml;

/// <summary>
/// rozsireni pomocnych metod objektu
/// </summary>
namespace cz.belletix.OpenXML.LibXLSX
{
    /// <summary>
    /// rozsireni pomocnych metod objektu
    /// </summary>
    public static class ExtendedMethodes
    {
        /// <summary>
        /// metoda pro pridani noveho atributu XML
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="XMLDocumentObject"></param>
        /// <param name="AttributeName"></param>
        /// <param name="AttributeValue"></param>
        public static void AppendNewAttribute(this XmlNode MyObject, XmlDocument XMLDocumentObject, string AttributeName, string AttributeValue)
        {
            // With no namespace the attribute is created unqualified, which is the same as calling
            // the five-argument overload with a null namespace.
            AppendNewAttribute(MyObject, XMLDocumentObject, AttributeName, AttributeValue, null);
        }

        /// <summary>
        /// metoda pro pridani noveho atributu XML
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="XMLDocumentObject"></param>
        /// <param name="AttributeName"></param>
        /// <param name="AttributeValue"></param>
        /// <param name="NamespaceName"></param>
        public static void AppendNewAttribute(this XmlNode MyObject, XmlDocument XMLDocumentObject, string AttributeName, string AttributeValue, string NamespaceName)
        {
            // Both null and empty namespace mean an unqualified attribute; any other value creates
            // a namespaced attribute under that URI.
            if (string.IsNullOrEmpty(NamespaceName))
                MyObject.Attributes.Append(XMLDocumentObject.CreateAttribute(AttributeName));
            else
                MyObject.Attributes.Append(XMLDocumentObject.CreateAttribute(AttributeName, NamespaceName));
            // The value is set after appending, looked up again by name; if the node already had
            // an attribute of that name, the indexer returns the first match, not necessarily the
            // new one.
            MyObject.Attributes[AttributeName].Value = AttributeValue;
        }

        /// <summary>
        /// metoda pro nalezeni datove policka podle id
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="ActualId"></param>
        /// <returns></returns>
        public static DataFieldText GetDataFieldTextById(this System.Collections.Generic.List<DataFieldText> MyObject, int ActualId)
        {
            // Null is returned both when no item matches and when the search throws, for example
            // on a null list, so callers cannot tell the two apart.
            DataFieldText lpObjectReturn = null;
            try
            {
                // Only the first item with a matching id is returned; duplicate ids after it are
                // ignored.
                lpObjectReturn = MyObject.Find(x => x.Id == ActualId);
            }
            catch
            { }
            return lpObjectReturn;
        }

        /// <summary>
        /// metoda pro nalezeni datove policka podle id
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="ActualName"></param>
        /// <param name="ActualDocumentItemId"></param>
        /// <returns></returns>
        public static DataFieldText GetDataFieldTextByName(this System.Collections.Generic.List<DataFieldText> MyObject, string ActualName, int ActualDocumentItemId)
        {
            DataFieldText lpObjectReturn = null;
            try
            {
                // Name and document item id must both match; names are compared by exact,
                // case-sensitive string equality.
                lpObjectReturn = MyObject.Find(x => x.Name == ActualName && x.DocumentItemId == ActualDocumentItemId);
            }
            catch
            { }
            return lpObjectReturn;
        }

        /// <summary>
        /// metoda pro dodani jmennych prostoru
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="nt"></param>
        /// <returns></returns>
        public static XmlNamespaceManager GetOpenXmlNsManager(this object MyObject, XmlNameTable nt)
        {
            // The prefixes here are the ones XPath queries against word-processing parts must use;
            // a query with a prefix not registered here throws.
            XmlNamespaceManager xmlObjectReturn = new XmlNamespaceManager(nt);
            xmlObjectReturn.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            xmlObjectReturn.AddNamespace("v", "urn:schemas-microsoft-com:vml");
            xmlObjectReturn.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            xmlObjectReturn.AddNamespace("ct", "http://schemas.openxmlformats.org/package/2006/content-types");
            xmlObjectReturn.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            xmlObjectReturn.AddNamespace("rr", "http://schemas.openxmlformats.org/package/2006/relationships");
            xmlObjectReturn.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            xmlObjectReturn.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            xmlObjectReturn.AddNamespace("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            xmlObjectReturn.AddNamespace("wps", "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            xmlObjectReturn.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
            xmlObjectReturn.AddNamespace("wp14", "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            return xmlObjectReturn;
        }

        /// <summary>
        /// metoda pro nalezeni textoveho pole podle id
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="ActualId"></param>
        /// <returns></returns>
        public static TextField GetTextFieldById(this System.Collections.Generic.List<TextField> MyObject, int ActualId)
        {
            TextField lpObjectReturn = null;
            try
            {
                // Only the first item with a matching id is returned; null comes back when nothing
                // matches or the search throws.
                lpObjectReturn = MyObject.Find(x => x.Id == ActualId);
            }
            catch
            { }
            return lpObjectReturn;
        }

        /// <summary>
        /// metoda pro nalezeni textoveho pole podle name
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="ActualName"></param>
        /// <param name="ActualDocumentItemId"></param>
        /// <returns></returns>
        public static TextField GetTextFieldByName(this System.Collections.Generic.List<TextField> MyObject, string ActualName, int ActualDocumentItemId)
        {
            TextField lpObjectReturn = null;
            try
            {
                // Name and document item id must both match, with an exact, case-sensitive name
                // comparison.
                lpObjectReturn = MyObject.Find(x => x.Name == ActualName && x.DocumentItemId == ActualDocumentItemId);
            }
            catch
            { }
            return lpObjectReturn;
        }

        /// <summary>
        /// metoda pro nalezeni uzlu
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="nod"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public static XmlNode XmlDocSelectSingleNode(this object MyObject, XmlNode nod, string xPath)
        {
            // A fresh namespace manager is built on every call from the node's own name table, so
            // the node must belong to a document; a detached node with no owner document throws.
            return nod.SelectSingleNode(xPath, GetOpenXmlNsManager(MyObject, nod.OwnerDocument.NameTable));
        }

        /// <summary>
        /// metoda pro ziskani vlastnosti odstavce, pripadne jejich vytvoreni
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="XdDocument"></param>
        /// <param name="xnPm"></param>
        /// <returns></returns>
        internal static XmlNode GetParagraphPPr(this object MyObject, XmlDocument XdDocument, XmlNode xnPm)
        {
            // Only a direct child w:pPr is found, not one deeper in the tree.
            XmlNode xnPPr = XmlDocSelectSingleNode(MyObject, xnPm, "w:pPr");
            if (xnPPr == null)
            {
                xnPPr = XdDocument.CreateElement("w:pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // The paragraph properties are inserted as the first child because the
                // word-processing schema expects w:pPr before the runs of the paragraph.
                xnPm.InsertBefore(xnPPr, xnPm.FirstChild);
            }
            return xnPPr;
        }

        /// <summary>
        /// metoda pro nastaveni stylu odstavce
        /// </summary>
        /// <param name="MyObject"></param>
        /// <param name="XdDocument"></param>
        /// <param name="xnPm"></param>
        /// <param name="StyleName"></param>
        internal static void SetParagraphStyle(this object MyObject, XmlDocument XdDocument, XmlNode xnPm, string StyleName)
        {
            XmlNode xnPPr = GetParagraphPPr(MyObject, XdDocument, xnPm);
            // All existing paragraph properties are removed, not only the old style, so alignment,
            // spacing and numbering set on the paragraph are lost.
            while (xnPPr.FirstChild != null)
                xnPPr.RemoveChild(xnPPr.FirstChild);
            XmlElement xePStyle = XdDocument.CreateElement("w:pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // The attribute must be in the main namespace, not just carry the "w:" prefix text, or
            // the style reference is not recognised.
            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            xaVal.Value = StyleName;
            xePStyle.Attributes.Append(xaVal);
            xnPPr.AppendChild(xePStyle);
        }
    }
}
