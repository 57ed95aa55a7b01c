/*
 * Unpacks an Office Open XML package (a zip archive) into a working directory owned by this
 * instance. Subclasses edit its XML parts in place through the XPath helpers, and the directory is
 * zipped back on request. Both constructors build a session id from the current tick count plus a
 * GUID, create a subdirectory with that name under the temporary directory, extract the package
 * into it and load [Content_Types].xml. GetOpenXMLFile first runs the subclass's WriteData, then
 * zips the directory into a sibling .oxml file and returns its bytes. Found nodes are cached and
 * the cache is cleared by the delete helpers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace cz.belletix.OpenXML
{
    public abstract partial  class OpenXML
    {

        /// <summary>
        /// XPath strings here use a ct prefix, so the namespace manager from GetOpenXmlNs has to
        /// resolve it.
        /// </summary>
        public const string NS_CT = "http://schemas.openxmlformats.org/package/2006/content-types";
        public const string NS_REL1 = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public const string NS_REL2 = "http://schemas.openxmlformats.org/package/2006/relationships";

        private string _TemporaryDir;
        private string _Ticks;
        public XmlDocument RootContentTypes;
        /// <summary>
        /// Keys have the form document hash code, "$", XPath, for example "4321$/ct:Types"; only
        /// non-null results are stored.
        /// </summary>
        protected Dictionary<string, XmlNode> XPathNodeCache = new Dictionary<string, XmlNode>();



        public string SessionID
        {
            get { return _Ticks; }
        }

        /// <summary>
        /// Paths are joined with a backslash, giving TemporaryDir\sessionid.
        /// </summary>
        protected string TempDirName
        {
            get{ return _TemporaryDir + "\\" + _Ticks;}
        }

        /// <summary>
        /// Sits beside the working directory, not inside it, so the archive does not include
        /// itself.
        /// </summary>
        private string FnOut
        {
            get { return _TemporaryDir + "\\" + _Ticks + ".oxml"; }
        }
        /// <summary>
        /// Called by GetOpenXMLFile just before zipping; this is where a subclass writes its edited
        /// documents back to the part files.
        /// </summary>
        protected abstract void WriteData();
        // Constructor
        public OpenXML(string TemporaryDir, string TemplateDir, string TemplateName)
        {

            // sessid
            _Ticks = DateTime.Now.Ticks.ToString() + "_" + Guid.NewGuid().ToString("N");
            _TemporaryDir = TemporaryDir;

            FileInfo fi = new FileInfo(TemplateDir + "\\" + TemplateName);

            DirectoryInfo ParentDir = new DirectoryInfo(TemporaryDir);
            // The working directory has to exist before extraction targets it.
            ParentDir.CreateSubdirectory(_Ticks);

            UnzipFile(fi.FullName, TempDirName);
            RootContentTypes = XmlFile("[Content_Types].xml");
        }

        public OpenXML(string TemporaryDir, byte[] FileContent)
        {

            // sessid
            _Ticks = DateTime.Now.Ticks.ToString() + "_" + Guid.NewGuid().ToString("N");
            _TemporaryDir = TemporaryDir;


            // The bytes are staged in a .tmp file because UnzipFile reads from a path; the file is
            // deleted once extracted.
            FileInfo fi = new FileInfo(TemporaryDir + "\\" + _Ticks + ".tmp");

            BinaryWriter bw = new BinaryWriter(File.Open(fi.FullName, FileMode.Create));
            bw.Write(FileContent);
            bw.Flush();
            bw.Close();


            DirectoryInfo ParentDir = new DirectoryInfo(TemporaryDir);
            ParentDir.CreateSubdirectory(_Ticks);

            UnzipFile(fi.FullName, TempDirName);
            fi.Delete();
            RootContentTypes = XmlFile("[Content_Types].xml");
        }


        /// <summary>
        /// Runs only when the garbage collector finalizes the object, and any error during cleanup
        /// is ignored.
        /// </summary>
        ~OpenXML()
        {
            try
            {
                DeleteDirectoryContents(TempDirName);
                new DirectoryInfo(TempDirName).Delete();
                File.Delete(FnOut);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Matches attributes by qualified Name and updates the first hit; a newly added attribute
        /// is created from the name alone, with no namespace URI.
        /// </summary>
        protected void SetAttributeValue(XmlDocument xmlDoc,XmlNode node, string attributeName, string value,bool addWhenNotExists){
            foreach (XmlAttribute xa in node.Attributes)
            {
                if(xa.Name == attributeName){
                    xa.Value = value;
                    return;
                }
            }
            if (!addWhenNotExists)
                return;
            XmlAttribute newXA = xmlDoc.CreateAttribute(attributeName);
            newXA.Value = value;
            node.Attributes.Append(newXA);
        }


        /// <summary>
        /// The copy is created in the target document but not attached; the inner XML is reparsed
        /// there and attributes keep their namespace URIs.
        /// </summary>
        protected XmlNode CopyNode(XmlDocument doc,XmlNode node)
        {
            XmlNode newNd = doc.CreateNode(node.NodeType,node.Name, node.NamespaceURI);
            newNd.InnerXml = node.InnerXml;
            foreach (XmlAttribute a in node.Attributes)
            {
                XmlAttribute newAt = doc.CreateAttribute(a.Name,a.NamespaceURI);
                newAt.Value = a.Value;
                newNd.Attributes.Append(newAt);
            }
            return newNd;
       }

        /// <summary>
        /// Copies an Extension entry (compared case-sensitively) from docFrom's content types when
        /// this package lacks one. The file is rewritten only when a node was actually appended.
        /// </summary>
        protected void CopyContentType(OpenXML docFrom, string extension)
        {
            XmlNode ctTypesTo = XmlDocSelectSingleNode(RootContentTypes, "/ct:Types");
            foreach (XmlNode nd in ctTypesTo.ChildNodes)
            {
                XmlAttribute ext = nd.Attributes["Extension"];
                if (ext != null)
                {
                    if (ext.Value == extension)
                    {
                        // already exists in target package
                        return;
                    }
                }

            }
            // not found extension in to package, search in from package
            XmlNode ctTypesFrom = XmlDocSelectSingleNode(docFrom.RootContentTypes, "/ct:Types");
            XmlNode FoundNode = null;
            XmlAttribute xAttr;
            foreach (XmlNode nd in ctTypesFrom.ChildNodes)
            {
                xAttr = nd.Attributes["Extension"];
                if (xAttr != null)
                {
                    if (xAttr.Value == extension)
                    {
                        FoundNode = nd;
                        break;
                    }
                }
            }
            if (FoundNode == null)
                return;
            ctTypesTo.AppendChild(CopyNode(RootContentTypes, FoundNode));
            XmlDocWriteToFile(RootContentTypes, "[Content_Types].xml");

        }

        /// <summary>Selects text from document;  Used, for example, for inserting into headers</summary>
        /// <param name="doc">XM document</param>
        /// <param name="xPath">xmlPath to node; must point to text node, ie. w:p/w:r/w:t/text()</param>
        /// <returns>XmlNode.Value</returns>
        protected string XmlDocSelectString(XmlDocument doc, string xPath)
        {

            XmlNode nd = XmlDocSelectSingleNode(doc, xPath);
            return nd.Value;
        }


        /// <summary>
        /// A cached node is returned unchanged until the cache is cleared, so removals go through
        /// XmlDocDeleteSingleNode to keep the cache consistent.
        /// </summary>
        public  XmlNode XmlDocSelectSingleNode(XmlDocument doc, string xPath)
        {
            string docHashPath = doc.GetHashCode() + "$" + xPath;
            if (XPathNodeCache.ContainsKey(docHashPath))
            {
                return XPathNodeCache[docHashPath];
            }
            else
            {
                XmlNode foundNode = XmlDocSelectSingleNodeNoCache(doc, xPath);
                if (foundNode != null)
                {
                    // Dropping the whole cache past one million entries keeps its size bounded;
                    // later lookups simply refill it.
                    if (XPathNodeCache.Count > 1000000)
                    {
                        XPathNodeCache.Clear();
                    }
                    XPathNodeCache[docHashPath] = foundNode;
                }
                return foundNode;
            }
        }
        /// <summary>
        /// Evaluates the query every time and never touches the cache.
        /// </summary>
        public XmlNode XmlDocSelectSingleNodeNoCache(XmlDocument doc, string xPath)
        {
            return doc.SelectSingleNode(xPath, GetOpenXmlNs(doc.NameTable));
        }

        protected void XmlDocDeleteSingleNode(XmlDocument doc, string xPath)
        {
            XmlNode nd = XmlDocSelectSingleNode(doc, xPath);
            if (nd == null) return;
            XmlDocDeleteSingleNode(doc, nd);
            XPathNodeCache.Clear();

        }

        protected void XmlDocDeleteSingleNode(XmlDocument doc, XmlNode node )
        {
            // The whole cache is cleared because any cached node might be this node or one of its
            // descendants.
            node.ParentNode.RemoveChild(node);
            XPathNodeCache.Clear();

        }

        protected XmlNodeList XmlDocSelectNodes(XmlDocument doc, string xPath)
        {
            return doc.SelectNodes(xPath, GetOpenXmlNs(doc.NameTable));
        }
        protected XmlNodeList XmlDocSelectNodes(XmlNode nod, string xPath)
        {
            // A node-relative query takes the name table from the node's owner document.
            return nod.SelectNodes(xPath, GetOpenXmlNs(nod.OwnerDocument.NameTable));
        }

        protected XmlDocument XmlFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(TempDirName + "\\" + filename);
            
            return doc;
        }
        protected string GetFullFilename(string filename)
        {
            return TempDirName + "\\" + filename;
        }

        public byte[] GetOpenXMLFile()
        {
            // Each call rewrites the .oxml file from the current directory contents, so it can be
            // called more than once.
            WriteData();
            ZipDirectory(TempDirName, FnOut);
            return File.ReadAllBytes(FnOut);
        }

        private static void ZipDirectory(string sourceDirectory, string zipFileName)
        {
            FastZip objfZip = new FastZip();
            // Recursion is on and the filter is null, so every file is included with paths
            // relative to the working directory, matching the package layout.
            objfZip.CreateZip(zipFileName, sourceDirectory, true, null);

        }

        private static void UnzipFile(string zipFileName, string targetDirectory)
        {
            
            FastZip objfZip = new FastZip();
            objfZip.ExtractZip(zipFileName, targetDirectory, null);
        }


        protected void XmlDocWriteToFile(XmlDocument doc, string filename)
        {
            // Overwrites the part file inside the working directory using default writer settings.
            using (XmlWriter xmlWriter = XmlWriter.Create(GetFullFilename(filename)))
            {
                doc.WriteTo(xmlWriter);
                xmlWriter.Flush();
                xmlWriter.Close();
            }
        }

        /// <summary>
        /// Only the contents are removed; the finalizer deletes the emptied directory itself
        /// afterwards.
        /// </summary>
        private static void DeleteDirectoryContents(string directory)
        {
            //Create the directory info object from the directory
            DirectoryInfo di = new DirectoryInfo(directory);

            //Delete all files within the directory
            foreach (FileInfo fi in di.GetFiles())
            {
                fi.Delete();
            }

            //Delete all folders in the directory
            foreach (DirectoryInfo dryInfo in di.GetDirectories())
            {
                dryInfo.Delete(true);
            }

        }

        protected void DeleteSingleFile(string filename)
        {
            // The filename is taken relative to the working directory, as in the other part
            // helpers.
            File.Delete(GetFullFilename(filename));

        }

    }
}
