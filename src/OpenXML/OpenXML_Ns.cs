/*
 * Subclasses supply the namespace manager that every XPath helper here uses.
 */
using System.Xml;

namespace cz.belletix.OpenXML
{
    public abstract partial class OpenXML
    {
        protected abstract XmlNamespaceManager GetOpenXmlNs(XmlNameTable nt);
    }
}
