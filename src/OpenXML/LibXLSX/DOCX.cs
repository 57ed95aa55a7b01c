/*
 * Edits a Word package that has been unpacked into a temporary folder. The main part, its headers
 * and its footers are loaded as XmlDocuments in the constructor, edited in memory, and written
 * back by WriteData to the part names listed in the content types. Most edits are anchored on
 * placemarks, which are text "#Name#" inside a w:t. The code walks up from that text to the
 * enclosing paragraph, table row or table, builds copies from it and inserts them before it.
 * Bookmarked ranges can be copied from another DOCX instance. When they are, the images, hyperlink
 * relationships and footnotes they reference are copied too, and the relationship and footnote
 * parts are written to disk at once rather than in WriteData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using cz.belletix.LibOpenXML.DocxElement;

namespace cz.belletix.OpenXML.LibXLSX
{
    public class DOCX : OpenXML
    {

        /// <summary>
        /// Cached relationships of the main part. It stays null until RootWordRels is first read,
        /// and from then on every relationship added by this class goes into this one instance.
        /// </summary>
        private XmlDocument mRootWordRels = null; // soubor _rels/document.xml.rels
        private XmlDocument mRootFooterWordRels = null; // soubor _rels/footnotes.xml.rels
        private XmlDocument mRootWordFootnotes = null; // soubor word/footnotes.xml

        #region XML files
        /// <summary>
        /// XML obsah souboru _rels/document.xml.rels
        /// </summary>
        public XmlDocument RootWordRels
        {
            get
            {
                // The part is loaded once on first access and reused afterwards. AddWordRel,
                // CopyHyperlink and CopyOLEObject append to this same instance and then write it
                // out.
                if (mRootWordRels == null)
                {
                    mRootWordRels = this.XmlFile("word\\_rels\\document.xml.rels");
                }
                return mRootWordRels;
            }
        }
        /// <summary>
        /// XML obsah souboru _rels/footnotes.xml.rels  (*hierarchie poznámek pod čarou*)
        /// </summary>
        public XmlDocument RootFooterWordRels
        {
            get
            {
                // Holds the relationships of the footnotes part. CopyFootnoteHyperlink appends to
                // it and saves it to disk immediately.
                if (mRootFooterWordRels == null)
                {
                    mRootFooterWordRels = this.XmlFile("word\\_rels\\footnotes.xml.rels");
                }
                return mRootFooterWordRels;
            }
        }
        /// <summary>
        /// XML obsah souboru word\footnotes.xml  (*poznámky pod čarou*)
        /// </summary>
        public XmlDocument RootWordFootnotes
        {
            get
            {
                // Cached footnotes part. CopyFootnote both searches it for free ids and appends to
                // it, so this instance has to persist between calls.
                if (mRootWordFootnotes == null)
                {
                    mRootWordFootnotes = this.XmlFile("word\\footnotes.xml");
                }
                return mRootWordFootnotes;
            }
        }
        #endregion

        #region XML documents
        /// <summary>
        /// Main body part, loaded in the constructor. Placemark, table and bookmark operations
        /// search only this document, not the headers or footers.
        /// </summary>
        XmlDocument XdDocument = null;
        /// <summary>
        /// Footer and header parts, kept in the order their overrides appear in the content types.
        /// WriteData uses the same index to look up each part's file name again.
        /// </summary>
        XmlDocument[] XdFooters = null;
        XmlDocument[] XdHeaders = null;

        private XmlDocument[] XdNonEmpty
        {
            // Returns the main document followed by every loaded header and footer, skipping null
            // entries, so that Substitute can treat all of them the same way.
            get
            {
                List<XmlDocument> xd = new List<XmlDocument>();
                xd.Add(XdDocument);
                foreach (XmlDocument x in XdHeaders) { if (x != null) xd.Add(x); }
                foreach (XmlDocument x in XdFooters) { if (x != null) xd.Add(x); }
                return xd.ToArray();
            }
        }
        #endregion

        #region Namespaces
        /// <summary>
        /// Namespace URIs used when creating nodes. Elements built here take the w: prefix with
        /// NS_W, and new relationship entries use NS_RR.
        /// </summary>
        public const string NS_A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        public const string NS_MC = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        public const string NS_O = "urn:schemas-microsoft-com:office:office";
        public const string NS_R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public const string NS_RR = "http://schemas.openxmlformats.org/package/2006/relationships";
        public const string NS_V = "urn:schemas-microsoft-com:vml";
        public const string NS_W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        public const string NS_W10 = "urn:schemas-microsoft-com:office:word";
        public const string NS_WP = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
        public const string NS_WP14 = "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing";
        public const string NS_WPS = "http://schemas.microsoft.com/office/word/2010/wordprocessingShape";
        #endregion


        #region Constructors
        /// <summary>
        /// The main part's name is looked up in the content types rather than assumed, and then
        /// headers and footers are loaded. Both arrays must be set before XdNonEmpty or WriteData
        /// run, because those iterate the arrays directly.
        /// </summary>
        public DOCX(string TemporaryDir, string TemplateDir, string TemplateName) : base(TemporaryDir, TemplateDir, TemplateName)
        {
            XdDocument = XmlFile(this.GetDocumentFN()); // word/document ....
            LoadHeadersAndFooters();
        }

        public DOCX(string TemporaryDir, byte[] FileContent) : base(TemporaryDir, FileContent)
        {
            XdDocument = XmlFile(this.GetDocumentFN());
            LoadHeadersAndFooters();
        }
        #endregion

        /// <summary>
        /// Gives the base class the namespace manager produced by GetOpenXmlNsManager.
        /// </summary>
        protected override XmlNamespaceManager GetOpenXmlNs(XmlNameTable nt)
        {
            return this.GetOpenXmlNsManager(nt);
        }

        /// <summary>
        /// Načte footry a headry do privátních proměnných XdFooters a XdHeaders.
        /// </summary>
        private void LoadHeadersAndFooters()
        {
            // Requests part names by increasing index until an empty name comes back. With three
            // footer overrides the loop reads indexes 0, 1 and 2 and stops at 3. Headers are read
            // the same way after the footers.
            int i = 0; string fn;
            List<XmlDocument> arrF = new List<XmlDocument>();
            while (!string.IsNullOrEmpty(fn = GetFooterFN(i)))
            {
                arrF.Add(this.XmlFile(fn));
                i++;
            }
            XdFooters = arrF.ToArray();

            i = 0;
            List<XmlDocument> arrH = new List<XmlDocument>();
            while (!string.IsNullOrEmpty(fn = GetHeaderFN(i)))
            {
                arrH.Add(this.XmlFile(fn));
                i++;
            }
            XdHeaders = arrH.ToArray();
        }

        /// <summary>
        /// Returns the PartName attribute of the override that declares the main document content
        /// type. That name is used both to load the part and, in WriteData, to save it.
        /// </summary>
        private string GetDocumentFN()
        {
            return this.XmlDocSelectString(RootContentTypes,
              "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"]/@PartName");
        }

        private string GetFooterFN(int index)
        {
            // The content-types query runs again on every call, so LoadHeadersAndFooters and
            // WriteData each make one query per index. Index order is the document order of the
            // Override elements.
            XmlNodeList xnl = this.XmlDocSelectNodes(RootContentTypes,
              "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml\"]/@PartName");

            // An index past the end yields an empty string, and that empty string is what ends the
            // footer loop in LoadHeadersAndFooters.
            if (xnl.Count < index + 1) return ""; // "word/footer1.xml"
            else
            {
                XmlNode Node = xnl[index];
                return Node == null ? "" : Node.Value;
            }
        }

        private string GetHeaderFN(int index)
        {
            XmlNodeList xnl = this.XmlDocSelectNodes(RootContentTypes,
              "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml\"]/@PartName");

            // For an index at or past Count the XmlNodeList indexer returns null. That becomes an
            // empty string, which ends the header loop.
            XmlNode Node = xnl[index];
            return Node == null ? "" : Node.Value;
        }

        /// <summary>
        /// Nahradí všechna slova vyskytující se v textu obsaženém v tagu w:t (dokument, záhlaví, zápatí).
        /// Zaměňovaná slova je nutno vložit mezi #, tedy např.: "#program#"
        /// </summary>
        /// <param name="subtitutions">Klíč = nahrazované slovo BEZ hashtagů, hodnota = nové slovo</param>
        public void Substitute(Dictionary<string, string> subtitutions)
        {
            // Only w:t elements that contain a '#' are candidates. A placemark split across
            // several w:t elements therefore never matches.
            foreach (XmlDocument xd in this.XdNonEmpty)
            {
                XmlNodeList xnl = this.XmlDocSelectNodes(
                       xd, "//w:t[contains(text(),'#')]");
                foreach (XmlNode xn in xnl)
                {
                    foreach (string s in subtitutions.Keys)
                    {

                        // Every key is tried on every candidate text. With {"name": "Ann"} the
                        // text "Dear #name#," becomes "Dear Ann,". Setting InnerText replaces the
                        // element's content with a single text node.
                        xn.InnerText = xn.InnerText.Replace("#" + s + "#", subtitutions[s]);

                    }
                }
            }
        }

        /// <summary>
        /// Metoda slouží k získání dat Node ze souboru word\_rels\document.xml.rels.
        /// Hledaný Node musí obsahovat atribut Id se zadanou hodnotou IdRel a příslušet prvku kořenového uzlu Relationships. 
        /// </summary>
        /// <param name="IdRel"></param>
        /// <returns><![CDATA[<rr:Relationship Id="" Type="" Target=""></Relationship>]]></returns>
        public XmlNode GetRelationship(string IdRel)
        {
            // Searches the main part's relationships only. Footnote relationships need the
            // overload that takes the relationships document.
            return GetRelationship(IdRel, RootWordRels);
        }

        public string GetRelationshipTarget(string IdRel)
        {
            // Returns an empty string rather than null when no relationship has that Id.
            return GetRelationshipTarget(IdRel, RootWordRels);
        }

        public XmlNode GetFootnote(string Id)
        {
            // Scans every w:footnote in order and returns the first whose w:id equals Id as a
            // string, so "3" matches but "03" does not. Returns null when nothing matches.
            XmlNodeList xnl = XmlDocSelectNodes(
                      RootWordFootnotes,
                      "/w:footnotes/w:footnote");
            foreach (XmlNode xn in xnl)
            {
                // Each footnote is expected to carry a w:id attribute.
                if (xn.Attributes["w:id"].Value == Id)
                {
                    return xn;
                }
            }
            return null;
        }

        public XmlNode GetRelationship(string IdRel, XmlDocument fileName)
        {
            // Linear scan over the Relationship children of the given relationships document. Id
            // is compared exactly and case-sensitively.
            XmlNodeList xnl = XmlDocSelectNodes(
                       fileName,
                       "/rr:Relationships/rr:Relationship");
            foreach (XmlNode xn in xnl)
            {
                if (xn.Attributes["Id"].Value == IdRel) return xn;
            }
            return null;
        }

        public string GetRelationshipTarget(string IdRel, XmlDocument fileName)
        {
            XmlNode xnTarget = GetRelationship(IdRel, fileName);
            // An unknown Id gives string.Empty. A relationship that is found must have a Target
            // attribute.
            return xnTarget == null ? string.Empty : xnTarget.Attributes["Target"].Value;
        }

        /// <summary>
        /// Ve všech footerech nahradí značku #PlaceMark# textem NewText.
        /// </summary>
        /// <param name="PlaceMark">Nahrazovaná značka bez # (ex. "mark1")</param>
        /// <param name="NewText">Vkládaný text</param>
        public void TextToFooter(string PlaceMark, string NewText)
        {
            // In each footer only the first w:t containing the mark is edited, though every
            // occurrence inside that one w:t is replaced. Footers without the mark are left
            // unchanged.
            for (int i = 0; i < XdFooters.Length; i++)
            {
                XmlNode xn = XmlDocSelectSingleNodeNoCache(
                    XdFooters[i],
                    "//w:t[contains(text(),'#" + PlaceMark + "#' )]");
                if (xn != null)
                {
                    xn.InnerText = xn.InnerText.Replace("#" + PlaceMark + "#", NewText);
                }
            }
        }

        /// <summary>
        /// Z hlavního souboru Word\Document.xml odstraní první nalezený odstavec w:p obsahující tag #PlaceMark#.
        /// </summary>
        /// <param name="PlaceMark"></param>
        public void DeletePlaceMark(string PlaceMark)
        {
            // FindPlaceMark returns the whole enclosing paragraph, so the rest of that paragraph
            // is deleted along with the mark. An absent mark throws before anything is removed.
            XmlNode xnPWT = FindPlaceMark(PlaceMark);
            XmlDocDeleteSingleNode(XdDocument, xnPWT);
        }

        /// <summary>
        /// Vyhledá odstavec w:p z hlavního souboru Word\Document.xml, jehož text w:t obsahuje tag #PlaceMark#.
        /// </summary>
        /// <param name="PlaceMark"></param>
        /// <returns></returns>
        private XmlNode FindPlaceMark(string PlaceMark)
        {
            // The match is a substring test on one w:t, and the first hit in document order wins.
            // Copies inserted ahead of the original must therefore no longer contain the mark by
            // the time the next search runs.
            XmlNode xn = XmlDocSelectSingleNodeNoCache(
                XdDocument,
                "//w:t[contains(text(),'#" + PlaceMark + "#' )]");
            if (xn == null)
            {
                // Callers that need to test first can use PlaceMarkExists, which returns false
                // instead of throwing.
                throw new Exception("Place mark not found!");
            }
            // Climbs from the text through its run, and through any wrapper such as a hyperlink,
            // to the nearest w:p. That paragraph is the unit every caller clones, deletes or
            // inserts before.
            XmlNode xnWP = xn.ParentNode;
            while (xnWP.Name != "w:p")
            {
                xnWP = xnWP.ParentNode;
            }
            return xnWP;
        }
        public bool PlaceMarkExists(string PlaceMark)
        {
            // Same search and upward walk as FindPlaceMark, but a missing mark yields false.
            XmlNode xn = XmlDocSelectSingleNodeNoCache(
                XdDocument,
                "//w:t[contains(text(),'#" + PlaceMark + "#' )]");
            if (xn == null)
            {
                return false;
            }
            XmlNode xnWP = xn.ParentNode;
            while (xnWP.Name != "w:p")
            {
                xnWP = xnWP.ParentNode;
            }
            return xnWP != null;
        }

        /// <summary>
        /// Nastaví styl odstavce w:p v souboru Word\Document.xml, ve kterém se nachází značka PlaceMark
        /// </summary>
        /// <param name="PlaceMark">Značka, v odstavci které se nachází</param>
        /// <param name="StyleName">Nový styl odstavce (většinou "SirosPsani", "SirosPsaniMalaPismena", "SirosPsaniChar", "SirosPsaniMalaPismenaChar"</param>
        public void SetParagraphStyle(string PlaceMark, string StyleName)
        {
            // The style is applied to the paragraph that contains the mark, not to its run.
            XmlNode xnPm = FindPlaceMark(PlaceMark); // najdi element s textem s tagem #Placemark#
            this.SetParagraphStyle(XdDocument, xnPm, StyleName);
        }


        /// <summary>
        /// pageBreakBefore pro daný odstavec
        /// </summary>
        /// <param name="xnPm"></param>
        private void SetParagraphPageBefore(XmlNode xnPm)
        {
            // Appends w:pageBreakBefore to the paragraph properties element returned by
            // GetParagraphPPr, after any properties already present.
            XmlNode xnPPr = this.GetParagraphPPr(XdDocument, xnPm);
            XmlElement xeBrk = XdDocument.CreateElement("w:pageBreakBefore", DOCX.NS_W);
            xnPPr.AppendChild(xeBrk);
        }

        /// <summary>
        /// Pro každý text vloží před odstavec se značkou PlaceMark kopii tohoto odstavce s daným textem.
        /// </summary>
        /// <param name="PlaceMark"></param>
        /// <param name="Text"></param>
        public void AddText(string PlaceMark, params string[] Text)
        {
            // Each string yields a separate copy of the placemark paragraph, inserted directly
            // before the original. ["A", "B"] therefore ends up as paragraphs A, B and then the
            // placemark paragraph.
            foreach (string s in Text)
            {
                // The mark is searched for again for every string. This works because each copy
                // has its mark text overwritten before insertion, so the original stays the first
                // match.
                XmlNode xnPlm = this.FindPlaceMark(PlaceMark);

                XmlNode xnNew = xnPlm.Clone();
                // Only the first w:t under a run of the copy receives the new text, so the mark is
                // expected to be in that first text. Any other runs of the template paragraph are
                // kept as they are.
                XmlNode xnT = this.XmlDocSelectSingleNode(xnNew, "w:r//w:t");
                xnT.InnerText = s;

                xnPlm.ParentNode.InsertBefore(xnNew, xnPlm);
            }
        }

        public void AddText(string PlaceMark, params Paragraph[] Paragraphs)
        {
            foreach (Paragraph p in Paragraphs)
            {
                XmlNode xnPlm = this.FindPlaceMark(PlaceMark);

                // The copy keeps the template's paragraph properties. Its direct runs are removed
                // below and rebuilt from the Paragraph's rows, so only the template's layout
                // carries over.
                XmlNode xnNew = xnPlm.Clone();
                xnPlm.ParentNode.InsertBefore(xnNew, xnPlm);

                if (!string.IsNullOrEmpty(p.StyleName))
                {
                    // A non-empty StyleName replaces the paragraph style inherited from the
                    // template copy.
                    this.SetParagraphStyle(XdDocument, xnNew, p.StyleName);
                }

                // Only runs that are direct children of the paragraph are removed. Runs nested in
                // other elements, such as hyperlinks, stay in the copy.
                XmlNodeList xnlRs = this.XmlDocSelectNodes(xnNew, "w:r");
                foreach (XmlNode xn in xnlRs)
                {
                    xnNew.RemoveChild(xn);
                }

                // Rows become lines within one paragraph: the first run of every row after the
                // first starts with a w:br. Rows [[a, b], [c]] give runs a, b, and then a run
                // holding a break followed by c.
                bool bFirstRow = true;
                foreach (Row r in p.Rows)
                {
                    bool bFirstTxt = true;
                    foreach (Text t in r.Texts)
                    {
                        XmlElement xeWr = XdDocument.CreateElement("w:r", DOCX.NS_W); // run
                        // existuje znakový styl?
                        if (!string.IsNullOrEmpty(t.StyleName))
                        {
                            // The character style goes into w:rPr/w:rStyle exactly as given.
                            // AddText2, by contrast, may append "Char" to the name.
                            XmlElement xeRs = XdDocument.CreateElement("w:rPr", DOCX.NS_W); // rpr
                            XmlElement xeRsSt = XdDocument.CreateElement("w:rStyle", DOCX.NS_W); // rStyle
                            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", DOCX.NS_W);
                            xaVal.Value = t.StyleName;
                            xeRsSt.Attributes.Append(xaVal);
                            xeRs.AppendChild(xeRsSt);
                            xeWr.AppendChild(xeRs);
                        }
                        if (!bFirstRow && bFirstTxt)
                        {
                            XmlElement xeBr = XdDocument.CreateElement("w:br", DOCX.NS_W); // break
                            xeWr.AppendChild(xeBr);
                        }
                        XmlElement xeWt = XdDocument.CreateElement("w:t", DOCX.NS_W); // tekst
                        xeWt.InnerText = t.TextContent;
                        xeWr.AppendChild(xeWt);

                        xnNew.AppendChild(xeWr);
                        bFirstTxt = false;
                    }
                    bFirstRow = false;
                }
            }
        }

        /// <summary>
        /// Builds one paragraph from a copy of the placemark paragraph. The copy's direct runs are
        /// dropped and a single run is added with the given text and formatting.
        /// </summary>
        public void AddText(string PlaceMark, string text, bool italic, bool bold, bool underlying, bool preserveSpace)
        {
            XmlNode xnPlm = this.FindPlaceMark(PlaceMark);
            XmlNode xnNew = xnPlm.Clone();
            xnPlm.ParentNode.InsertBefore(xnNew, xnPlm);

            XmlNodeList xnlRs = this.XmlDocSelectNodes(xnNew, "w:r");
            foreach (XmlNode xn in xnlRs)
            {
                xnNew.RemoveChild(xn);
            }

            XmlElement xeWr = XdDocument.CreateElement("w:r", DOCX.NS_W); // run
            
            // Properties are written in the order bold, italic, underline. w:rPr is left out
            // entirely when none of them is set.
            if (bold || italic || underlying)
            {
                XmlElement xeRs = XdDocument.CreateElement("w:rPr", DOCX.NS_W); // rpr
                if (bold)
                {
                    XmlElement xeStBd = XdDocument.CreateElement("w:b", DOCX.NS_W);
                    xeRs.AppendChild(xeStBd);
                }
                if (italic)
                {
                    XmlElement xeStIt = XdDocument.CreateElement("w:i", DOCX.NS_W);
                    xeRs.AppendChild(xeStIt);
                }
                if (underlying)
                {
                    XmlElement xeStUl = XdDocument.CreateElement("w:u", DOCX.NS_W);
                    XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", DOCX.NS_W);
                    // Underline is always the single-line kind.
                    xaVal.Value = "single";
                    xeStUl.Attributes.Append(xaVal);
                    xeRs.AppendChild(xeStUl);
                }
                xeWr.AppendChild(xeRs);
            }
            XmlElement xeWt = XdDocument.CreateElement("w:t", DOCX.NS_W); // tekst
            // xml:space="preserve" keeps leading, trailing and repeated spaces that would
            // otherwise be collapsed.
            if (preserveSpace)
            {
                XmlAttribute xaTs = XdDocument.CreateAttribute("xml:space");
                xaTs.Value = "preserve";
                xeWt.Attributes.Append(xaTs);
            }            
            xeWt.InnerText = text;
            xeWr.AppendChild(xeWt);

            xnNew.AppendChild(xeWr);
        }

        /// <summary>
        /// Works like the Paragraph overload, but each Text2 can also carry bookmark content,
        /// breaks, direct formatting and a trailing tab. Bookmark content comes from docBookmark,
        /// or from this document when that is null, and is deep-copied into this document before
        /// use.
        /// </summary>
        public void AddText2(DOCX docBookmark, string PlaceMark, params Paragraph2[] Paragraphs)
        {
            docBookmark = docBookmark == null ? this : docBookmark;
            foreach (Paragraph2 p in Paragraphs)
            {
                XmlNode xnPlm = this.FindPlaceMark(PlaceMark);

                XmlNode xnNew = xnPlm.Clone();
                xnPlm.ParentNode.InsertBefore(xnNew, xnPlm);

                if (!string.IsNullOrEmpty(p.StyleName))
                {
                    this.SetParagraphStyle(XdDocument, xnNew, p.StyleName);
                }

                XmlNodeList xnlRs = this.XmlDocSelectNodes(xnNew, "w:r");
                foreach (XmlNode xn in xnlRs)
                {
                    xnNew.RemoveChild(xn);
                }

                // Makes sure pageBreakBefore is added to the paragraph properties at most once,
                // however many texts ask for it. The flag is reset for each paragraph.
                bool bPageBreak = false;

                foreach (Row2 r in p.Rows)
                {
                    foreach (Text2 t in r.Texts)
                    {
                        XmlElement xeWr = XdDocument.CreateElement("w:r", DOCX.NS_W); // run

                        // existuje záložka před textem?
                        if (!string.IsNullOrEmpty(t.bookmarkBefore))
                        {
                            // The bookmark's nodes are copied into this document by CopyNode and
                            // appended inside the run itself.
                            ArrayList nodes = docBookmark.GetBookmarkNodes(t.bookmarkBefore);
                            foreach (Object o in nodes)
                            {
                                XmlNode xnX = CopyNode(XdDocument, o as XmlNode);
                                xeWr.AppendChild(xnX);
                            }
                        }
                        // column break před
                        if (t.columnBreakBefore)
                        {
                            AppendTypedBreak(xeWr, "column");
                        }
                        // pagebreak před
                        if (t.pageBreakBefore)
                        {
                            if (bPageBreak == false)
                            {
                                this.SetParagraphPageBefore(xnNew);
                                bPageBreak = true;
                            }
                        }
                        // Run children end up in this order: w:rPr (prepended), bookmark-before
                        // content, column break, w:t, bookmark-after content, w:br, column break,
                        // page break.
                        XmlElement xeRs = null;
                        // existuje znakový styl?
                        if (!string.IsNullOrEmpty(t.StyleName))
                        {
                            xeRs = XdDocument.CreateElement("w:rPr", DOCX.NS_W); // rpr
                            XmlElement xeRsSt = XdDocument.CreateElement("w:rStyle", DOCX.NS_W); // rStyle
                            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", DOCX.NS_W); //         val
                            // Style names that start with "siros" or already end with "Char" are
                            // used as given; any other gets "Char" appended. "Heading1" becomes
                            // "Heading1Char", while "NormalChar" stays unchanged.
                            xaVal.Value = t.StyleName.StartsWith("siros") || t.StyleName.EndsWith("Char") ?
                                t.StyleName : t.StyleName + "Char";
                            xeRsSt.Attributes.Append(xaVal);
                            xeRs.AppendChild(xeRsSt);
                            xeWr.PrependChild(xeRs);
                        }
                        // existuje tučné, italic, underline?
                        if (t.bold || t.italic || t.underline)
                        {
                            // When a style was set, bold, italic and underline go into the same
                            // w:rPr. Prepending it again moves the node already in the run back to
                            // the front rather than adding a second one.
                            if (xeRs == null) xeRs = XdDocument.CreateElement("w:rPr", DOCX.NS_W); // rpr
                            if (t.bold)
                            {
                                XmlElement xeStBd = XdDocument.CreateElement("w:b", DOCX.NS_W);
                                xeRs.AppendChild(xeStBd); // val  (není nutné, nastaveno v xsd a defaultně jako true)
                            }
                            if (t.italic)
                            {
                                XmlElement xeStIt = XdDocument.CreateElement("w:i", DOCX.NS_W);
                                xeRs.AppendChild(xeStIt); // val  (není nutné, nastaveno v xsd a defaultně jako true)
                            }
                            if (t.underline)
                            {
                                XmlElement xeStUl = XdDocument.CreateElement("w:u", DOCX.NS_W);
                                XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", DOCX.NS_W);
                                xaVal.Value = "single";
                                xeStUl.Attributes.Append(xaVal);
                                xeRs.AppendChild(xeStUl);
                            }
                            xeWr.PrependChild(xeRs);
                        }
                        XmlElement xeWt = XdDocument.CreateElement("w:t", DOCX.NS_W); // text
                        if (t.preserveSpace)
                        {
                            XmlAttribute xaTs = XdDocument.CreateAttribute("xml:space");
                            xaTs.Value = "preserve";
                            xeWt.Attributes.Append(xaTs);
                        }
                        xeWt.InnerText = t.TextContent;
                        xeWr.AppendChild(xeWt);
                        // existuje záložka za textem?
                        if (!string.IsNullOrEmpty(t.bookmarkAfter))
                        {
                            ArrayList nodes = docBookmark.GetBookmarkNodes(t.bookmarkAfter);
                            foreach (Object o in nodes)
                            {
                                XmlNode xnX = CopyNode(XdDocument, o as XmlNode);
                                xeWr.AppendChild(xnX);
                            }
                        }

                        // existuje break za textem?
                        if (t.breakAfter)
                        {
                            XmlElement xeBr = XdDocument.CreateElement("w:br", DOCX.NS_W); // break
                            xeWr.AppendChild(xeBr);
                        }
                        // column break za
                        if (t.columnBreakAfter)
                        {
                            AppendTypedBreak(xeWr, "column");
                        }
                        // pageBreak za
                        if (t.pageBreakAfter)
                        {
                            AppendTypedBreak(xeWr, "page");
                        }

                        xnNew.AppendChild(xeWr);
                    }
                    // The tab is a separate run added after all of the row's texts, so it follows
                    // that row's last text.
                    if (r.tabAfter)
                    {
                        XmlElement xeWrTab = XdDocument.CreateElement("w:r", DOCX.NS_W); // Tab za textem (metoda nepočítá, že se bude věnovat složitým tabelačním znakům - viz w:tabs)
                        XmlElement xeTab = XdDocument.CreateElement("w:tab", DOCX.NS_W);
                        xeWrTab.AppendChild(xeTab);
                        xnNew.AppendChild(xeWrTab);
                    }
                }
            }
        }
        /// <summary>
        /// Same as the overload with docBookmark, except that bookmark nodes are always taken from
        /// this document.
        /// </summary>
        public void AddText2(string PlaceMark, params Paragraph2[] Paragraphs)
        {
            foreach (Paragraph2 p in Paragraphs)
            {
                XmlNode xnPlm = this.FindPlaceMark(PlaceMark);

                XmlNode xnNew = xnPlm.Clone();
                xnPlm.ParentNode.InsertBefore(xnNew, xnPlm);

                if (!string.IsNullOrEmpty(p.StyleName))
                {
                    this.SetParagraphStyle(XdDocument, xnNew, p.StyleName);
                }

                XmlNodeList xnlRs = this.XmlDocSelectNodes(xnNew, "w:r");
                foreach (XmlNode xn in xnlRs)
                {
                    xnNew.RemoveChild(xn);
                }
                
                bool bPageBreak = false;

                foreach (Row2 r in p.Rows)
                {
                    foreach (Text2 t in r.Texts)
                    {
                        XmlElement xeWr = XdDocument.CreateElement("w:r", DOCX.NS_W); // run

                        // existuje záložka před textem?
                        if (!string.IsNullOrEmpty(t.bookmarkBefore))
                        {
                            // These nodes already belong to this document and are appended without
                            // CopyNode. They are therefore moved out of their original place into
                            // the run rather than duplicated.
                            ArrayList nodes = GetBookmarkNodes(t.bookmarkBefore);
                            foreach (Object o in nodes)
                            {
                                xeWr.AppendChild(o as XmlNode);
                            }
                        }
                        // column break před
                        if (t.columnBreakBefore)
                        {
                            AppendTypedBreak(xeWr, "column");
                        }
                        // pagebreak před
                        if (t.pageBreakBefore)
                        {
                            if (bPageBreak == false)
                            {
                                this.SetParagraphPageBefore(xnNew);
                                bPageBreak = true;
                            }
                        }
                        XmlElement xeRs = null;
                        // existuje znakový styl?
                        if (!string.IsNullOrEmpty(t.StyleName))
                        {
                            xeRs = XdDocument.CreateElement("w:rPr", DOCX.NS_W); // rpr
                            XmlElement xeRsSt = XdDocument.CreateElement("w:rStyle", DOCX.NS_W); // rStyle
                            XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", DOCX.NS_W); //         val
                            xaVal.Value = t.StyleName.StartsWith("siros") || t.StyleName.EndsWith("Char") ?
                                t.StyleName : t.StyleName + "Char";
                            xeRsSt.Attributes.Append(xaVal);
                            xeRs.AppendChild(xeRsSt);
                            xeWr.PrependChild(xeRs);
                        }
                        // existuje tučné, italic, underline?
                        if (t.bold || t.italic || t.underline)
                        {
                            if (xeRs == null) xeRs = XdDocument.CreateElement("w:rPr", DOCX.NS_W); // rpr
                            if (t.bold)
                            {
                                XmlElement xeStBd = XdDocument.CreateElement("w:b", DOCX.NS_W);
                                xeRs.AppendChild(xeStBd); // val  (není nutné, nastaveno v xsd a defaultně jako true)
                            }
                            if (t.italic)
                            {
                                XmlElement xeStIt = XdDocument.CreateElement("w:i", DOCX.NS_W);
                                xeRs.AppendChild(xeStIt); // val  (není nutné, nastaveno v xsd a defaultně jako true)
                            }
                            if (t.underline)
                            {
                                XmlElement xeStUl = XdDocument.CreateElement("w:u", DOCX.NS_W);
                                XmlAttribute xaVal = XdDocument.CreateAttribute("w:val", DOCX.NS_W);
                                xaVal.Value = "single";
                                xeStUl.Attributes.Append(xaVal);
                                xeRs.AppendChild(xeStUl);
                            }
                            xeWr.PrependChild(xeRs);
                        }
                        XmlElement xeWt = XdDocument.CreateElement("w:t", DOCX.NS_W); // text
                        if (t.preserveSpace)
                        {
                            XmlAttribute xaTs = XdDocument.CreateAttribute("xml:space");
                            xaTs.Value = "preserve";
                            xeWt.Attributes.Append(xaTs);
                        }
                        xeWt.InnerText = t.TextContent;
                        xeWr.AppendChild(xeWt);
                        // existuje záložka za textem?
                        if (!string.IsNullOrEmpty(t.bookmarkAfter))
                        {
                            ArrayList nodes = GetBookmarkNodes(t.bookmarkAfter);
                            foreach (Object o in nodes)
                            {
                                xeWr.AppendChild(o as XmlNode);
                            }
                        }

                        // existuje break za textem?
                        if (t.breakAfter)
                        {
                            XmlElement xeBr = XdDocument.CreateElement("w:br", DOCX.NS_W); // break
                            xeWr.AppendChild(xeBr);
                        }
                        // column break za
                        if (t.columnBreakAfter)
                        {
                            AppendTypedBreak(xeWr, "column");
                        }
                        // pageBreak za
                        if (t.pageBreakAfter)
                        {
                            AppendTypedBreak(xeWr, "page");
                        }

                        xnNew.AppendChild(xeWr);
                    }
                    if (r.tabAfter)
                    {
                        XmlElement xeWrTab = XdDocument.CreateElement("w:r", DOCX.NS_W); // Tab za textem (metoda nepočítá, že se bude věnovat složitým tabelačním znakům - viz w:tabs)
                        XmlElement xeTab = XdDocument.CreateElement("w:tab", DOCX.NS_W);
                        xeWrTab.AppendChild(xeTab);
                        xnNew.AppendChild(xeWrTab);
                    }
                }
            }
        }
        /// <summary>
        /// Appends a w:br of the given type, "column" or "page", to the run.
        /// </summary>
        private void AppendTypedBreak(XmlElement xeWr, string type)
        {
            // The type attribute is created in the WordprocessingML namespace, which makes this a
            // typed break. A plain w:br with no type is a line break.
            XmlElement xeBr = XdDocument.CreateElement("w:br", DOCX.NS_W); // break
            XmlAttribute xaBrkTy = XdDocument.CreateAttribute("type", DOCX.NS_W);
            xaBrkTy.Value = type;
            xeBr.Attributes.Append(xaBrkTy);
            xeWr.AppendChild(xeBr);
        }
        public void AddText2(string PlaceMark, string text, bool italic, bool bold, bool underlying, bool preserveSpace)
        {
            // Delegates to AddText, passing the formatting arguments through in the same order.
            AddText(PlaceMark, text, italic, bold, underlying, preserveSpace);
        }

        /// <summary>
        /// Do kopie šablony tabulky w:tbl nalezené v souboru Word\Document.xml podle tagu #TemplateName# nahraje hodnoty z 
        /// odpovídajících sloupců tabulky data a vloží ji před odstavec se značkou #PlaceMark#.
        /// </summary>
        /// <param name="TemplateName">Název šablony tabulky, kam se mají vložit data</param>
        /// <param name="PlaceMark">Značka, před kterou se tabulka vloží</param>
        /// <param name="data">Zdroj dat</param>
        /// <param name="Header">Zahrnout záhlaví (názvy sloupců)</param>
        /// <remarks>Šablona tabulky musí mít právě tři řádky (první, prostřední a poslední).
        /// Prostřední řádek se kopíruje pro další řádky dat.</remarks>
        public void AddTable(string TemplateName, string PlaceMark, DataTable data, bool Header)
        {
            // Works on a clone, so the template table stays in the document until
            // DeleteTableTemplate removes it. The rows list refers to the clone's rows.
            XmlNode xnTable = FindTableTemplate(TemplateName).Clone();
            XmlNodeList xnlRows = this.XmlDocSelectNodes(xnTable,"w:tr");
            // Row 0 serves the first output row and row 2 the last. Row 1 is the pattern for every
            // row in between.
            if (xnlRows.Count != 3)
            {
                throw new Exception("Template table must have 3 rows!");
            }
            XmlNode xnPlace = FindPlaceMark(PlaceMark);

            // zjisti počet řádků
            int nNumOfRows = Header ? data.Rows.Count + 1 : data.Rows.Count;
            // The loop below fills the first row, then the last; the middle row is the one left
            // over with two table rows, and the last one too with a single row.
            if (nNumOfRows < 3)
            {
                xnTable.RemoveChild(xnlRows[1]);
            }
            if (nNumOfRows < 2)
            {
                xnTable.RemoveChild(xnlRows[2]);
            }
            if (nNumOfRows < 1)
            {
                // Returning here adds nothing to the document, because the clone is only inserted
                // further down.
                return; // nemá data (ani hlavičku)
            }
            int NrR = 0;
            int NrC = 0;
            // With a header, the column captions fill row 0 and data starts at output row 1. The
            // data row index NrC then stays one behind NrR.
            if (Header)
            {
                object[] vals = new object[data.Columns.Count];
                for (int i = 0; i < vals.Length; i++)
                {
                    vals[i] = data.Columns[i].Caption;
                }
                FillTableColumns(xnlRows[0], vals);
                NrR = 1;
            }
            // The table is inserted before the data rows are filled. A string[] cell value is
            // resolved through a temporary placemark, which FindPlaceMark looks up in the
            // document.
            xnPlace.ParentNode.InsertBefore(xnTable, xnPlace);
            // Trace for 4 data rows with a header (5 output rows): output rows 1 and 2 are new
            // clones of the middle row, inserted before it. Row 3 uses the middle row itself and
            // row 4 the last row. Together they receive data rows 0 to 3 in order.
            for (; NrR < nNumOfRows; NrR++, NrC++)
            {
                XmlNode xnrNew;
                // Reached only without a header, where output row 0 takes data row 0.
                if (NrR == 0)
                {
                    xnrNew = xnlRows[0];
                }
                else if (NrR == nNumOfRows - 1)
                {
                    xnrNew = xnlRows[2];
                }
                else if (NrR == nNumOfRows - 2)
                {
                    xnrNew = xnlRows[1];
                }
                else
                {
                    xnrNew = xnlRows[1].Clone();
                    xnlRows[1].ParentNode.InsertBefore(xnrNew, xnlRows[1]);
                }

                object[] vals = new object[data.Columns.Count];
                for (int i = 0; i < data.Columns.Count; i++)
                {
                    // Values are read by column position, so the DataTable's columns must line up
                    // with the template's grid columns.
                    vals[i] = data.Rows[NrC][i];
                }
                FillTableColumns(xnrNew, vals);
            }
        }

        /// <summary>
        /// Do souboru /Word/document.xml vloží xml reprezentaci tabulky oTable před odstavec se značkou PlaceMark.
        /// </summary>
        /// <param name="PlaceMark"></param>
        /// <param name="oTable"></param>
        public void CreateTable(string PlaceMark, cz.belletix.LibOpenXML.DocxElement.Table oTable)
        {
            // A null table is ignored. A table that fails CheckFormatAndContent throws before the
            // document is changed.
            if (oTable == null) return;
            if (!oTable.CheckFormatAndContent()) throw new Exception("Bad table format!");
            XmlNode xnPlace = FindPlaceMark(PlaceMark);
            // The table node is built against XdDocument so that it can be inserted before the
            // placemark's paragraph.
            xnPlace.ParentNode.InsertBefore(oTable.CreateWordTableNode(XdDocument), xnPlace);
        }
        public void CreateParagraph(string PlaceMark, cz.belletix.LibOpenXML.DocxElement.Paragraph oParagraph)
        {
            // A null paragraph leaves the document unchanged, and the placemark is not looked up.
            if (oParagraph != null)
            {
                XmlNode xnPlace = FindPlaceMark(PlaceMark);
                xnPlace.ParentNode.InsertBefore(oParagraph.CreateWordParagraphNode(XdDocument), xnPlace);
            }
        }

        /// <summary>
        /// Plní řádek tabulky daty z pole objects. Každá položka nahrazuje obsah w:t 
        /// reprezentující jednu buňku řádku (tj. jede přes w:tc w:p w:r w:t).
        /// </summary>
        /// <param name="row"> Řádek </param>
        /// <param name="values"> Pole objektů - buď string nebo string[]</param>
        private void FillTableColumns(XmlNode row, object[] values)
        {
            // Walks the row's cells while GridCol tracks the grid column each cell starts in, so
            // values are indexed by grid column, not by cell. For cells spanning 2 and 1 columns
            // with values [a, b, c], the first cell gets a and the second gets c.
            XmlNodeList xnlTCs = this.XmlDocSelectNodes(row, "w:tc");
            int GridCol = 0;
            for (int iC = 0; iC < xnlTCs.Count; iC++)
            {
                // gridSpan
                XmlNode xnGrid = this.XmlDocSelectSingleNode(xnlTCs[iC], "w:tcPr/w:gridSpan");
                // Only the first w:t on a direct paragraph/run path inside the cell is set, so the
                // cell must already contain such a text element.
                XmlNode xnt = this.XmlDocSelectSingleNode(xnlTCs[iC], "w:p/w:r/w:t");
                object val = values[GridCol];
                if (val is string[])
                {
                    // A string[] becomes one paragraph per string. The cell text is turned into a
                    // temporary placemark built from the current tick count, and AddText clones
                    // that paragraph once per string. DeletePlaceMark then removes the placeholder
                    // paragraph.
                    string phName = "tmpOContent" + DateTime.Now.Ticks.ToString();
                    xnt.InnerText = "#" + phName + "#";
                    this.AddText(phName, (string[])val);
                    this.DeletePlaceMark(phName);
                }
                else
                {
                    // Other values go through ToString, so a DBNull cell becomes an empty string.
                    xnt.InnerText = val.ToString();
                }
                if (xnGrid != null)
                {
                    // The gridSpan w:val holds the number of grid columns the cell covers.
                    GridCol += Convert.ToInt32(xnGrid.Attributes["w:val"].Value);
                }
                else
                {
                    GridCol++;
                }
            }
        }

        /// <summary>
        /// Přidá řádek do tabelární šablony TemplateName. Do buněk řádku kopíruje texty z pole Texts. 
        /// Buňky, pro které v Texts není položka, ponechají text šablony.
        /// </summary>
        /// <param name="TemplateName">tabelární šablona, uvnitř které se nachází #TemplateName# značka</param>
        /// <param name="Texts">Pole textů od levé buňky</param>
        /// <param name="copyLastBorder">Pokud je pole Borders kratší než počet buněk, pokračuj stylem Borders[Borders.Length-1]</param>
        public void AddTableRow(string TemplateName, string[] Texts, CellBorder[] Borders, bool copyLastBorder)
        {
            // Same as AddTableRowShade with no shading.
            AddTableRowShade(TemplateName, Texts, Borders, copyLastBorder, string.Empty);
        }

        public void AddTableRowShade(string TemplateName, string[] Texts, CellBorder[] Borders, bool copyLastBorder, string Shade)
        {
            // The new row is a clone of the template row inserted just before it. Successive calls
            // therefore add rows in call order, and the template stays last.
            XmlNode xnrT = FindTableRowTemplate(TemplateName);
            XmlNode xnrR = xnrT.Clone();
            xnrT.ParentNode.InsertBefore(xnrR, xnrT);
            // All w:t elements in the row are numbered in document order across cells. A cell with
            // two text elements therefore consumes two entries of Texts.
            XmlNodeList xnlWts = this.XmlDocSelectNodes(xnrR, "w:tc//w:t");
            int Ni;
            if (Texts != null && Texts.Length > 0)
            {
                // nahrazení textů
                for (Ni = 0; Ni < xnlWts.Count; Ni++)
                {
                    if (Ni < Texts.Length)
                    {
                        // Entries in Texts beyond the number of w:t elements are ignored.
                        xnlWts[Ni].InnerText = Texts[Ni];
                    }
                }
            }
            if (Borders != null && Borders.Length > 0)
            {
                // nastavení borders ... w:tc/w:tcPr/w:tcBorders
                XmlNodeList xnlTcs = this.XmlDocSelectNodes(xnrR, "w:tc");
                CellBorder CB = null;
                // CB keeps its last value past the end of Borders only when copyLastBorder is set.
                // With Borders [x, y], four cells and copyLastBorder true, cells 2 and 3 use y.
                // With it false, or at a null entry, the loop stops and the remaining cells keep
                // the template's borders.
                for (Ni = 0; Ni < xnlTcs.Count; Ni++)
                {
                    if (Ni < Borders.Length) CB = Borders[Ni];
                    else
                        if (!copyLastBorder) CB = null;
                    if (CB == null) break;
                    // Each cell reached here must already have w:tcPr. w:tcBorders is created
                    // inside it if missing.
                    XmlNode xnPr = this.XmlDocSelectSingleNode(xnlTcs[Ni], "w:tcPr");
                    XmlNode xnBs = this.XmlDocSelectSingleNode(xnPr, "w:tcBorders");
                    if (xnBs == null)
                    {
                        xnBs = XdDocument.CreateElement("w:tcBorders", DOCX.NS_W);
                        xnPr.AppendChild(xnBs);
                    }
                    // Sides left Undefined keep whatever the template cell had.
                    SetCellBorder(xnBs, "w:top", CB.top);
                    SetCellBorder(xnBs, "w:bottom", CB.bottom);
                    SetCellBorder(xnBs, "w:left", CB.left);
                    SetCellBorder(xnBs, "w:right", CB.right);
                }
            }
            // Shading is applied last, to every cell of the new row.
            if (!string.IsNullOrEmpty(Shade)) SetRowShade(xnrR, Shade);
        }
        public void AddTableRow(string TemplateName, string InsertBeforeTemplate, string[] Texts, CellBorder[] Borders, bool copyLastBorder)
        {
            AddTableRowShade(TemplateName, InsertBeforeTemplate, Texts, Borders, copyLastBorder, string.Empty);
        }
        public void AddTableRowShade(string TemplateName, string InsertBeforeTemplate, string[] Texts, CellBorder[] Borders, bool copyLastBorder, string Shade)
        {
            XmlNode xnrT = FindTableRowTemplate(TemplateName);
            XmlNode xnrIbT = FindTableRowTemplate(InsertBeforeTemplate);
            XmlNode xnrR = xnrT.Clone();
            // The clone is inserted before the InsertBeforeTemplate row, which must share the
            // template row's parent. If that mark has no w:tr ancestor, the clone goes before its
            // own template instead. A missing InsertBeforeTemplate mark throws.
            xnrT.ParentNode.InsertBefore(xnrR, xnrIbT == null ? xnrT : xnrIbT);
            XmlNodeList xnlWts = this.XmlDocSelectNodes(xnrR, "w:tc//w:t");
            int Ni;
            if (Texts != null && Texts.Length > 0)
            {
                // nahrazení textů
                for (Ni = 0; Ni < xnlWts.Count; Ni++)
                {
                    if (Ni < Texts.Length)
                    {
                        xnlWts[Ni].InnerText = Texts[Ni];
                    }
                }
            }
            // Texts, borders and shading are handled exactly as in the overload without
            // InsertBeforeTemplate.
            if (Borders != null && Borders.Length > 0)
            {
                // nastavení borders ... w:tc/w:tcPr/w:tcBorders
                XmlNodeList xnlTcs = this.XmlDocSelectNodes(xnrR, "w:tc");
                CellBorder CB = null;
                for (Ni = 0; Ni < xnlTcs.Count; Ni++)
                {
                    if (Ni < Borders.Length) CB = Borders[Ni];
                    else
                        if (!copyLastBorder) CB = null;
                    if (CB == null) break;
                    XmlNode xnPr = this.XmlDocSelectSingleNode(xnlTcs[Ni], "w:tcPr");
                    XmlNode xnBs = this.XmlDocSelectSingleNode(xnPr, "w:tcBorders");
                    if (xnBs == null)
                    {
                        xnBs = XdDocument.CreateElement("w:tcBorders", DOCX.NS_W);
                        xnPr.AppendChild(xnBs);
                    }
                    SetCellBorder(xnBs, "w:top", CB.top);
                    SetCellBorder(xnBs, "w:bottom", CB.bottom);
                    SetCellBorder(xnBs, "w:left", CB.left);
                    SetCellBorder(xnBs, "w:right", CB.right);
                }
            }
            if (!string.IsNullOrEmpty(Shade)) SetRowShade(xnrR, Shade);
        }

        /// <summary>
        /// Replaces one side of a cell border with a single line whose width is chosen by style.
        /// Undefined returns before anything changes, leaving any existing side in place.
        /// </summary>
        private void SetCellBorder(XmlNode xeTcBorders, string elem, BorderStyle style)
        {
            if (style == BorderStyle.Undefined) return;

            XmlNode xeDel = this.XmlDocSelectSingleNode(xeTcBorders, elem);
            if (xeDel != null)
            {
                xeTcBorders.RemoveChild(xeDel);
            }
            XmlElement x = XdDocument.CreateElement(elem, DOCX.NS_W);
            XmlAttribute xa = XdDocument.CreateAttribute("w:val", DOCX.NS_W);
            xa.Value = "single";
            x.Attributes.Append(xa);
            xa = XdDocument.CreateAttribute("w:sz", DOCX.NS_W);
            // w:sz is measured in eighths of a point, so 4, 8 and 12 give half a point, one point
            // and one and a half points.
            switch (style)
            {
                case BorderStyle.HalfPoint:
                    xa.Value = "4";
                    break;
                case BorderStyle.OnePoint:
                    xa.Value = "8";
                    break;
                case BorderStyle.OneAndHalfPoint:
                    xa.Value = "12";
                    break;
            }
            x.Attributes.Append(xa);
            xa = XdDocument.CreateAttribute("w:space", DOCX.NS_W);
            xa.Value = "0";
            x.Attributes.Append(xa);
            xa = XdDocument.CreateAttribute("w:color", DOCX.NS_W);
            xa.Value = "auto";
            x.Attributes.Append(xa);
            // The new side is appended after any other sides. After replacement, the child order
            // follows the order of the SetCellBorder calls.
            xeTcBorders.AppendChild(x);
        }

        /// <summary>
        /// Sets the background fill of every cell in the row that has w:tcPr; cells without it are
        /// skipped. A new w:shd gets a clear pattern with automatic colour, so the fill value, such
        /// as "D9D9D9", is the visible colour.
        /// </summary>
        protected void SetRowShade(XmlNode xnRow, string Shade)
        {
            // hledej tcPr
            XmlNodeList xnlTcPr = this.XmlDocSelectNodes(xnRow, "w:tc/w:tcPr");
            foreach (XmlNode xn in xnlTcPr)
            {
                XmlNode xnShd = this.XmlDocSelectSingleNode(xn, "w:shd");
                if (xnShd == null)
                {
                    xnShd = XdDocument.CreateElement("w:shd", DOCX.NS_W);
                    XmlAttribute xa = XdDocument.CreateAttribute("w:val", DOCX.NS_W);
                    xa.Value = "clear";
                    xnShd.Attributes.Append(xa);
                    xa = XdDocument.CreateAttribute("w:color", DOCX.NS_W);
                    xa.Value = "auto";
                    xnShd.Attributes.Append(xa);
                    xa = XdDocument.CreateAttribute("w:fill", DOCX.NS_W);
                    xa.Value = Shade;
                    xnShd.Attributes.Append(xa);
                    xn.AppendChild(xnShd);
                }
                else
                {
                    // An existing w:shd keeps its pattern and colour, and only w:fill changes.
                    // That attribute must already be present.
                    XmlAttribute xa = xnShd.Attributes["w:fill"];
                    xa.Value = Shade;
                }
            }
        }

        /// <summary>
        /// Finds the first w:t carrying the mark and climbs to its enclosing w:tbl. The mark may
        /// sit in any cell of the template table.
        /// </summary>
        protected XmlNode FindTableTemplate(string TemplateName)
        {
            XmlNode xn = XmlDocSelectSingleNode(
                   XdDocument,
                    "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (xn == null)
            {
                throw new Exception("Table template not found!");
            }
            XmlNode xnT = xn.ParentNode;
            while (xnT.Name != "w:tbl")
            {
                xnT = xnT.ParentNode;
            }
            return xnT;
        }

        /// <summary>
        /// Odstraní šablonu tabulky z Word/document.xml..
        /// </summary>
        /// <param name="TemplateName">
        /// Jméno šablony se musí shodovat s textem v textovém elementu w:t nalezeném v elementu "word/document.xml" a ograničeném značkami 
        /// "#"  tj.  "#Jmeno#". Jméno je bez značek # #
        /// </param>
        public void DeleteTableTemplate(string TemplateName)
        {
            XmlNode xnT = FindTableTemplate(TemplateName);
            XmlDocDeleteSingleNode(XdDocument, xnT);
        }

        /// <summary>
        /// Climbs to the enclosing w:tr. It returns null rather than throwing when the text is not
        /// inside a table row, whereas a missing mark throws.
        /// </summary>
        protected XmlNode FindTableRowTemplate(string TemplateName)
        {
            XmlNode xnt = XmlDocSelectSingleNode(
                  XdDocument,
                   "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (xnt == null)
            {
                throw new Exception("Table row template not found!");
            }
            XmlNode xnrT = xnt.ParentNode;
            while (xnrT != null && xnrT.Name != "w:tr")
            {
                xnrT = xnrT.ParentNode;
            }
            return xnrT;
        }

        /// <summary>
        /// Najde tabulku v document.xml. Tabulku najde pomocí řádkové šablony RowTemplateName (w:t obsahuje řetězec #RowTemplateName#).
        /// Z takto nalezené tabulky vyčte první w:t každého řádku, který obsahuje text uzavřený mezi #, a vrátí jejich jména bez # v poli. 
        /// </summary>
        /// <param name="RowTemplateName">Název řádkové šablony tabulky</param>
        /// <returns>Pole nalezených textů - názvů šablon. Null pokud se tabulka nenalezla.</returns>
        public string[] GetTableRowTemplates(string RowTemplateName)
        {
            // Climbs from the row template to its table. If FindTableRowTemplate returns no row,
            // the result is null.
            XmlNode xnrT = FindTableRowTemplate(RowTemplateName);
            while (xnrT != null && xnrT.Name != "w:tbl")
            {
                xnrT = xnrT.ParentNode;
            }
            // tady mám TBL toho řádku
            if (xnrT == null) return null;

            ArrayList tmpAl = new ArrayList();
            // kolekce všech řádků v tabulce
            XmlNodeList xnl = this.XmlDocSelectNodes(xnrT, ".//w:tr");
            foreach (XmlNode xn in xnl)
            {
                // Only the first text under a direct cell/paragraph/run path of each row is
                // examined.
                XmlNode tr = this.XmlDocSelectSingleNode(xn, "./w:tc/w:p/w:r/w:t");
                if (tr != null && tr.NodeType == XmlNodeType.Element && !String.IsNullOrEmpty(tr.InnerText))
                {
                    string s = tr.InnerText.Trim();
                    // After trimming, " #Row1# " yields "Row1". Texts of two characters or fewer,
                    // such as "##", and texts that do not both start and end with '#' are skipped.
                    if (s.Length > 2 && s[0] == '#' && s[s.Length - 1] == '#') tmpAl.Add(s.Substring(1, s.Length - 2));
                }
            }
            // Returns an empty array, not null, when the table has no such rows.
            return (string[])tmpAl.ToArray(typeof(string));
        }


        /// <summary>
        /// Je šablona řádku TemplateName v souboru /Word/document.xml?
        /// </summary>
        /// <param name="TemplateName">Jméno šablony řádku v souboru Word/document.xml</param>
        /// <returns>true pokud je nalezena, jinak false</returns>
        public bool TableRowTemplateExists(string TemplateName)
        {
            // Unlike FindTableRowTemplate, this never throws: a missing mark, or one outside any
            // w:tr, gives false.
            XmlNode xn = XmlDocSelectSingleNode(
                XdDocument,
                "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (xn == null)
            {
                return false;
            }
            XmlNode xnT = xn.ParentNode;
            while (xnT != null && xnT.Name != "w:tr")
            {
                xnT = xnT.ParentNode;
            }
            return xnT != null;
        }
        /// <summary>
        /// Returns the parent of the template row, normally its w:tbl. Returns null when the mark
        /// is missing or not inside a row.
        /// </summary>
        public XmlNode TableRowTemplateParentNode(string TemplateName)
        {
            XmlNode xn = XmlDocSelectSingleNode(
                XdDocument,
                "//w:t[contains(text(),'#" + TemplateName + "#' )]");
            if (xn == null)
            {
                return null;
            }
            XmlNode xnT = xn.ParentNode;
            while (xnT != null && xnT.Name != "w:tr")
            {
                xnT = xnT.ParentNode;
            }
            return xnT != null ? xnT.ParentNode : xnT;
        }

        /// <summary>
        /// Odstraní první nalezenou šablonu řádku tabulky určenou TemplateName (textem uzavřeným mezi # tj "#ProductName#") z /word/document.xml
        /// </summary>
        /// <param name="TemplateName"></param>
        public void DeleteTableRowTemplate(string TemplateName)
        {
            // Deletes the whole row containing the mark, including the content of its other cells.
            XmlNode xnrT = FindTableRowTemplate(TemplateName);
            XmlDocDeleteSingleNode(XdDocument, xnrT);
        }

        /// <summary>
        /// Zkontroluje, zda v souboru Word\Document.xml se nachází všechny záložky uvedené ve vstupním poli.
        /// </summary>
        /// <param name="names">Pole jmen záložek</param>
        public bool CheckBookmarks(string[] names)
        {
            // Collects every bookmark name in the main document, then requires each requested name
            // to be among them. An empty names array returns true, and duplicates in it make no
            // difference.
            XmlNodeList xnl = XmlDocSelectNodes(XdDocument, "//w:bookmarkStart");
            ArrayList names2 = new ArrayList(xnl.Count);
            foreach (XmlNode n in xnl)
            {
                // Each bookmarkStart must have a w:name.
                names2.Add(n.Attributes["w:name"].Value);
            }
            foreach (string s in names)
            {
                if (!names2.Contains(s)) return false;
            }
            return true;
        }

        /// <summary>
        /// 1) vyhledá w:bookmarkStart s atributem w:name=bookmarkName a zkopíruje jeho w:id, 
        /// 2) vyhledá w:bookmarkEnd s atributem w:id, kde idStart==idEnd, 3) nasbírá všechny elementy, které "leží" mezi odstavci těchto ukazatelů
        /// 4) tyto uzly vrátí v ArrayListu
        /// </summary>
        /// <param name="bookmarkName">Hledaná záložka</param>
        /// <returns>Nody mezi počátkem a koncem záložky</returns>
        public ArrayList GetBookmarkNodes(string bookmarkName)
        {
            // The bookmark must exist, because the start node is used without a null test.
            // CheckBookmarks can test names beforehand.
            XmlNodeList xnl = XmlDocSelectNodes(XdDocument, "//w:bookmarkStart");
            XmlNode xnStartNode = null;
            foreach (XmlNode xn in xnl)
            {
                if (xn.Attributes["w:name"].Value == bookmarkName)
                {
                    xnStartNode = xn;
                    break;
                }
            }
            // Anchors on the paragraph holding bookmarkStart. If the start is not inside any w:p,
            // its direct parent becomes the anchor instead.
            XmlNode xnStartP = xnStartNode.ParentNode;
            while (xnStartP != null && xnStartP.Name != "w:p") xnStartP = xnStartP.ParentNode;
            if (xnStartP == null) xnStartP = xnStartNode.ParentNode; // nenalezeno... Tj. bookmark není uvnitř w:p

            // bookmarkEnd is paired with bookmarkStart by w:id, not by name.
            string id = xnStartNode.Attributes["w:id"].Value; // dle id v bookmarkEnd

            xnl = XmlDocSelectNodes(XdDocument, "//w:bookmarkEnd");
            XmlNode xnEndNode = null;
            foreach (XmlNode xn in xnl)
            {
                if (xn.Attributes["w:id"].Value == id)
                {
                    xnEndNode = xn;
                    break;
                }
            }
            XmlNode xnEndP = xnEndNode.ParentNode;
            while (xnEndP != null && xnEndP.Name != "w:p") xnEndP = xnEndP.ParentNode;
            // When the end is not inside a paragraph, the bookmarkEnd element itself is the stop
            // marker.
            if (xnEndP == null) xnEndP = xnEndNode;

            // Scans the siblings of the start paragraph and keeps the elements strictly between
            // the start and end paragraphs. For body children p1 (holding bookmarkStart), p2, tbl
            // and p3 (holding bookmarkEnd), the result is [p2, tbl]. If the end is not a sibling,
            // collection runs to the end of the parent.
            XmlNodeList xnlAR = xnStartP.ParentNode.ChildNodes;
            bool f = false;
            ArrayList als = new ArrayList();
            for (int iI = 0; iI < xnlAR.Count; iI++)
            {
                XmlNode xnA = xnlAR.Item(iI);
                if (f)
                {
                    if (xnA != xnEndP) // tady bude taky end-node
                    {
                        // Whitespace and other non-element nodes between them are skipped.
                        if (xnA.NodeType == XmlNodeType.Element) als.Add(xnA);
                    }
                    else
                    {
                        f = false;
                        break;
                    }
                }
                else
                {
                    if (xnA == xnStartP) f = true;
                }
            }
            return als;
        }
        /// <summary>
        /// Deletes the range GetBookmarkNodes would return, plus the start paragraph and the
        /// bookmarkEnd element. For p1 (start), p2, tbl and p3 (end), it removes p1, p2 and tbl,
        /// and from p3 only the bookmarkEnd.
        /// </summary>
        public void RemoveBookmarkNodes(string bookmarkName)
        {
            ArrayList als;
            XmlNodeList xnl = XmlDocSelectNodes(XdDocument, "//w:bookmarkStart");
            XmlNode xnStartNode = null;
            foreach (XmlNode xn in xnl)
            {
                if (xn.Attributes["w:name"].Value == bookmarkName)
                {
                    xnStartNode = xn;
                    break;
                }
            }
            XmlNode xnStartP = xnStartNode.ParentNode;
            while (xnStartP != null && xnStartP.Name != "w:p") xnStartP = xnStartP.ParentNode;
            if (xnStartP == null) xnStartP = xnStartNode.ParentNode; // nenalezeno... Tj. bookmark není uvnitř w:p

            string id = xnStartNode.Attributes["w:id"].Value; // dle id v bookmarkEnd
            als = new ArrayList();
            // The start paragraph goes first in the list, so unlike in GetBookmarkNodes it is
            // removed too.
            als.Add(xnStartP);
            
            xnl = XmlDocSelectNodes(XdDocument, "//w:bookmarkEnd");
            XmlNode xnEndNode = null;
            foreach (XmlNode xn in xnl)
            {
                if (xn.Attributes["w:id"].Value == id)
                {
                    xnEndNode = xn;
                    break;
                }
            }
            XmlNode xnEndP = xnEndNode.ParentNode;
            while (xnEndP != null && xnEndP.Name != "w:p") xnEndP = xnEndP.ParentNode;
            if (xnEndP == null) xnEndP = xnEndNode;

            XmlNodeList xnlAR = xnStartP.ParentNode.ChildNodes;
            bool f = false;
            for (int iI = 0; iI < xnlAR.Count; iI++)
            {
                XmlNode xnA = xnlAR.Item(iI);
                if (f)
                {
                    if (xnA != xnEndP) // tady bude taky end-node
                    {
                        if (xnA.NodeType == XmlNodeType.Element) als.Add(xnA);
                    }
                    else
                    {
                        f = false;
                        break;
                    }
                }
                else
                {
                    if (xnA == xnStartP) f = true;
                }
            }

            // Only the bookmarkEnd element is added, not the paragraph that contains it.
            als.Add(xnEndNode);

            // Nodes are collected first and deleted afterwards, so the child list being scanned
            // does not change during the scan.
            for (int iI = 0; iI < als.Count; iI++)
            {
                XmlDocDeleteSingleNode(XdDocument, (XmlNode)als[iI]);
            }
        }

        /// <summary>
        /// Metoda nalezne záložku bookmark v dokumentu docBookmark.
        /// Uzly mezi bookmarkStart a bookmarkEnd zkopíruje před odstavec se značkou placemark.
        /// Spolu s nimi zkopíruje i relace obrázků a hyperlinků a poznámky pod čarou; OLE objekty vynechá.
        /// </summary>
        /// <param name="docBookmark"></param>
        /// <param name="bookmark"></param>
        /// <param name="placemark"></param>
        public void InsertBeforePlacemark(DOCX docBookmark, string bookmark, string placemark)
        {
            // A null source means the bookmark is taken from this document. The placemark is
            // looked up once, so all copied nodes land before the same paragraph in their original
            // order.
            docBookmark = docBookmark == null ? this : docBookmark;
            // najdi záložku bookmark a vezmi všechny uzly od jejího w:p až po bookmarkEnd, ty zkopíruj a vlož před značku
            ArrayList nodes = docBookmark.GetBookmarkNodes(bookmark);
            XmlNode xn = FindPlaceMark(placemark); // najdi element s textem s tagem #Placemark#

            foreach (Object o in nodes)
            {
                // Each node is copied into this document. Its references to the source package are
                // then rewritten to relationships newly created here, and only after that is it
                // inserted.
                XmlNode xnX = CopyNode(XdDocument, o as XmlNode);
                //v:imagedata
                XmlNodeList xnlVid = XmlDocSelectNodes(xnX, "//v:imagedata");
                foreach (XmlNode xnI in xnlVid)
                {
                    XmlAttribute aRid = xnI.Attributes["r:id"];
                    // For VML images the image part is copied and r:id is pointed at the new
                    // relationship. An r:href link is copied as a hyperlink relationship.
                    string newRid = this.CopyImage(docBookmark, aRid.Value);
                    aRid.Value = newRid;
                    XmlAttribute xaHref = xnI.Attributes["r:href"];
                    if (xaHref != null)
                    {
                        string newHref = this.CopyHyperlink(docBookmark, xaHref.Value);
                        xaHref.Value = newHref;
                    }
                }
                // DrawingML images keep their reference in r:embed, which is remapped the same
                // way.
                XmlNodeList xnlAblip = XmlDocSelectNodes(xnX, "//a:blip");
                foreach (XmlNode xnI in xnlAblip)
                {
                    XmlAttribute aRid = xnI.Attributes["r:embed"];
                    string newRid = this.CopyImage(docBookmark, aRid.Value);
                    aRid.Value = newRid;
                }

                // A link to a bookmark (w:anchor) has no relationship to copy.
                XmlNodeList xnlWhl = XmlDocSelectNodes(xnX, "//w:hyperlink[@r:id]");
                foreach (XmlNode xnH in xnlWhl)
                {
                    XmlAttribute aRid = xnH.Attributes["r:id"];
                    string newRid = this.CopyHyperlink(docBookmark, aRid.Value);
                    aRid.Value = newRid;
                }
                // OLE?
                XmlNodeList xnlOle = XmlDocSelectNodes(xnX, "//o:OLEObject");
                foreach (XmlNode xnO in xnlOle)
                {
                    xnO.ParentNode.RemoveChild(xnO);
                }
                // footnotes
                XmlNodeList xnlFtn = XmlDocSelectNodes(xnX, "//w:footnoteReference");
                foreach (XmlNode xnF in xnlFtn)
                {
                    XmlAttribute wid = xnF.Attributes["w:id"];
                    // Each footnote reference gets the id of a copy of that footnote added to this
                    // document's footnotes part.
                    string newId = this.CopyFootnote(docBookmark, wid.Value);
                    wid.Value = newId;
                }

                xn.ParentNode.InsertBefore(xnX, xn);
            }
        }
        public void InsertPageBreakBeforePlacemark(string placemark)
        {
            XmlNode xn = FindPlaceMark(placemark); // najdi element s textem s tagem #Placemark#
            // A page-break paragraph built by Paragraph.CreateWordPageBreakNode is placed just
            // before the placemark's paragraph.
            xn.ParentNode.InsertBefore(cz.belletix.LibOpenXML.DocxElement.Paragraph.CreateWordPageBreakNode(XdDocument), xn);
        }
        /// <summary>
        /// Copies bookmarked content like InsertBeforePlacemark, but only a:blip images are
        /// remapped, and each gets the supplied bytes as its picture. Hyperlinks, footnotes and VML
        /// images are left as copied.
        /// </summary>
        public void InsertImage(DOCX DocBookmark, string Bookmark, string placemark, byte[] imageData)
        {
            DocBookmark = DocBookmark == null ? this : DocBookmark;
            // najdi záložku Bookmark a vezmi všechny uzly od jejího w:p až po bookmarkEnd, ty zkopíruj a vlož před značku
            ArrayList nodes = DocBookmark.GetBookmarkNodes(Bookmark);
            XmlNode xn = FindPlaceMark(placemark); // najdi element s textem s tagem #Placemark#

            foreach (Object o in nodes)
            {
                XmlNode xnX = CopyNode(XdDocument, o as XmlNode);
                XmlNodeList xnlAblip = XmlDocSelectNodes(xnX, "//a:blip");
                foreach (XmlNode xnI in xnlAblip)
                {
                    XmlAttribute aRid = xnI.Attributes["r:embed"];
                    // Every a:blip in the copied range receives the same imageData, each saved as
                    // a separate media file.
                    string newRid = this.CopyImage(DocBookmark, aRid.Value, imageData);
                    aRid.Value = newRid;
                }
                xn.ParentNode.InsertBefore(xnX, xn);
            }
        }
        public void InsertImage(string Bookmark, string placemark, byte[] imageData)
        {
            this.InsertImage(null, Bookmark, placemark, imageData);
        }
        /// <summary>
        /// Also sets the drawing size. Width and height are in centimetres, converted to EMU at
        /// 360000 per centimetre, so 5 cm gives cx = 1800000. The cast drops any fraction of an
        /// EMU.
        /// </summary>
        public void InsertImage(DOCX DocBookmark, string Bookmark, string placemark, byte[] imageData, double width, double height)
        {
            DocBookmark = DocBookmark == null ? this : DocBookmark;
            // najdi záložku Bookmark a vezmi všechny uzly od jejího w:p až po bookmarkEnd, ty zkopíruj a vlož před značku
            ArrayList nodes = DocBookmark.GetBookmarkNodes(Bookmark);
            XmlNode xn = FindPlaceMark(placemark); // najdi element s textem s tagem #Placemark#

            foreach (Object o in nodes)
            {
                XmlNode xnX = CopyNode(XdDocument, o as XmlNode);
                XmlNodeList xnlAblip = XmlDocSelectNodes(xnX, "//a:blip");
                foreach (XmlNode xnI in xnlAblip)
                {
                    XmlAttribute aRid = xnI.Attributes["r:embed"];
                    string newRid = this.CopyImage(DocBookmark, aRid.Value, imageData);
                    aRid.Value = newRid;
                }

                // The drawing's wp:extent and the picture's a:ext both receive the same size.
                XmlNodeList xnlExtent = XmlDocSelectNodes(xnX, "//wp:extent");
                int cx = (int)(width * 360000.0), cy = (int)(height * 360000.0);
                foreach (XmlNode xnI in xnlExtent)
                {
                    SetAttributeValue(XdDocument, xnI, "cx", cx.ToString(), true);
                    SetAttributeValue(XdDocument, xnI, "cy", cy.ToString(), true);
                }
                XmlNodeList xnlExt = XmlDocSelectNodes(xnX, "//a:ext");
                foreach (XmlNode xnI in xnlExt)
                {
                    SetAttributeValue(XdDocument, xnI, "cx", cx.ToString(), false);
                    SetAttributeValue(XdDocument, xnI, "cy", cy.ToString(), false);
                }

                xn.ParentNode.InsertBefore(xnX, xn);
            }
        }
        public void InsertImage(string Bookmark, string placemark, byte[] imageData, double width, double height)
        {
            this.InsertImage(null, Bookmark, placemark, imageData, width, height);
        }
        /// <summary>
        /// Uloží obsah imgData jako nový obrázek do word\media tohoto dokumentu a přidá k němu relaci;
        /// jméno souboru se odvodí z obrázku s relací IdRel v dokumentu docFrom.
        /// </summary>
        /// <param name="docFrom"></param>
        /// <param name="IdRel"></param>
        /// <param name="imgData"></param>
        /// <returns>Nové relační ID.</returns>
        private string CopyImage(DOCX docFrom, string IdRel, byte[] imgData)
        {
            // Target is resolved in docFrom's relationships but checked against this package's
            // word folder. If a file with that path already exists here, numbered names are tried
            // in word\media until one is free. For an existing media/image1.png the candidates are
            // image10.png, image11.png and so on.
            string Target = docFrom.GetRelationshipTarget(IdRel);
            FileInfo fi = new FileInfo(TempDirName + "\\word\\" + Target);
            // The content type for the extension is copied from docFrom, so that the new part is
            // declared in this package.
            this.CopyContentType(docFrom, fi.Extension.Replace(".", ""));
            int i = 0;
            // The base name is the part before the first dot, so "a.b.png" starts from "a".
            string newFileName = fi.Name.Split('.')[0], newName;
            while (fi.Exists)
            {
                newName = newFileName + i.ToString() + fi.Extension;
                fi = new FileInfo(TempDirName + "\\word\\media\\" + newName);
                i++;
            }
            // SaveFileContent creates the file with CreateNew, which is why a free name has to be
            // found first.
            this.SaveFileContent(fi.Name, "media", imgData);
            // The new relationship id is the old id followed by the file name, such as
            // "rId5image10.png". It is written to the main part's relationships at once.
            string ridR = IdRel + fi.Name;
            this.AddWordRel(ridR, NS_R + "/image", "media/" + fi.Name);
            return ridR;
        }

        /// <summary>
        /// Follows the same naming and relationship steps as the overload with data, but reads the
        /// bytes from docFrom's own temporary folder at the original target.
        /// </summary>
        private string CopyImage(DOCX docFrom, string IdRel)
        {
            string Target = docFrom.GetRelationshipTarget(IdRel);
            FileInfo fi = new FileInfo(TempDirName + "\\word\\" + Target);
            this.CopyContentType(docFrom, fi.Extension.Replace(".", ""));
            int i = 0;
            string newFileName = fi.Name.Split('.')[0], newName;
            while (fi.Exists)
            {
                newName = newFileName + i.ToString() + fi.Extension;
                fi = new FileInfo(TempDirName + "\\word\\media\\" + newName);
                i++;
            }
            byte[] imgData = docFrom.GetFileContent(Target);
            this.SaveFileContent(fi.Name, "media", imgData);
            string ridR = IdRel + fi.Name;
            this.AddWordRel(ridR, NS_R + "/image", "media/" + fi.Name);
            return ridR;
        }

        /// <summary>
        /// Najde v docFrom relační element IdRel a zkopíruje ho do this pod novým Id.
        /// </summary>
        /// <param name="docFrom"> Objekt, ze kterého se relace kopíruje </param>
        /// <param name="IdRel"></param>
        /// <returns>Nové Id relace</returns>
        private string CopyHyperlink(DOCX docFrom, string IdRel)
        {
            // Copies the relationship under the first free id of the form IdRel + "hl" + n: for
            // example "rId7hl0", then "rId7hl1" if that one exists. The relationships file is
            // written immediately.
            XmlNode xnHlR = docFrom.GetRelationship(IdRel);
            int i = 0; string newRid = string.Empty;
            do
            {
                newRid = IdRel + "hl" + i.ToString();
                i++;
            } while (this.GetRelationship(newRid) != null);
            XmlNode destHlr = CopyNode(RootWordRels, xnHlR);
            destHlr.Attributes["Id"].Value = newRid;
            XmlNode xnR = XmlDocSelectSingleNode(this.RootWordRels, "/rr:Relationships");
            xnR.AppendChild(destHlr);
            XmlDocWriteToFile(RootWordRels, "word\\_rels\\document.xml.rels");
            return newRid;
        }

        private string CopyFootnoteHyperlink(DOCX docFrom, string oldIdRel, string newIdRel)
        {
            // Looks up the relationship in docFrom's footnote relationships and copies it under
            // newIdRel only when this document's footnote relationships lack oldIdRel. Returns
            // newIdRel when a copy was made and an empty string otherwise.
            XmlNode xnHlR = docFrom.GetRelationship(oldIdRel, docFrom.RootFooterWordRels);
            // Pokud nalezne a ve this zatím není, vloží se zde.
            if (xnHlR != null && this.GetRelationship(oldIdRel, this.RootFooterWordRels) == null)
            {
                XmlNode destHlr = CopyNode(RootFooterWordRels, xnHlR);
                destHlr.Attributes["Id"].Value = newIdRel;
                XmlNode xnR = XmlDocSelectSingleNode(RootFooterWordRels, "/rr:Relationships");
                xnR.AppendChild(destHlr);
                XmlDocWriteToFile(RootFooterWordRels, "word\\_rels\\footnotes.xml.rels");
                return newIdRel;
            }
            else return string.Empty;
        }

        private string CopyFootnote(DOCX docFrom, string id)
        {
            XmlNode xnFootnote = docFrom.GetFootnote(id);
            // The new footnote id starts at the source id and counts up to the first free one.
            // With source id "3" and footnotes 3 and 4 already present here, the copy gets "5".
            // The id must parse as an integer.
            int i = Convert.ToInt32(id);
            string newId = string.Empty;
            do
            {
                newId = i.ToString();
                i++;
            } while (this.GetFootnote(newId) != null);
            XmlNode destFootnote = CopyNode(RootWordFootnotes, xnFootnote);
            destFootnote.Attributes["w:id"].Value = newId;
            //Do poznámky pod čarou může být vložen hyperlink
            XmlNodeList xnl = XmlDocSelectNodes(xnFootnote, ".//w:hyperlink[@r:id]");
            foreach (XmlNode xnH in xnl)
            {
                XmlAttribute xa = xnH.Attributes["r:id"];
                CopyFootnoteHyperlink(docFrom, xa.Value, xa.Value);
            }
            XmlNode xnR = XmlDocSelectSingleNode(RootWordFootnotes, "/w:footnotes");
            xnR.AppendChild(destFootnote);
            // The footnotes part is written to disk on every copy.
            XmlDocWriteToFile(RootWordFootnotes, "word\\footnotes.xml");
            return newId;
        }

        /// <summary>
        /// Copies an OLE relationship under the first free id IdRel + "ole" + n and declares the
        /// content type of its target's extension in this package. Only the relationship and the
        /// content type are copied here.
        /// </summary>
        private string CopyOLEObject(DOCX docFrom, string IdRel)
        {
            XmlNode xnOLE = docFrom.GetRelationship(IdRel);
            int i = 0; string newRid = string.Empty;
            do
            {
                newRid = IdRel + "ole" + i.ToString();
                i++;
            } while (this.GetRelationship(newRid) != null);
            XmlNode destOle = CopyNode(RootWordRels, xnOLE);
            destOle.Attributes["Id"].Value = newRid;
            string targ = destOle.Attributes["Target"].Value;
            FileInfo fi = new FileInfo(TempDirName + "\\word\\" + targ);
            this.CopyContentType(docFrom, fi.Extension.Replace(".", ""));
            XmlNode xnR = XmlDocSelectSingleNode(RootWordRels, "/rr:Relationships");
            xnR.AppendChild(destOle);
            XmlDocWriteToFile(RootWordRels, "word\\_rels\\document.xml.rels");
            return newRid;
        }

        /// <summary>
        /// Vrací obsah souboru v dočasném adresáři word/
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public byte[] GetFileContent(string name)
        {
            // Both paths are normalised with GetFullPath. A name that resolves outside the
            // temporary folder, such as "..\..\x", raises IOException before any file is opened.
            string root = Path.GetFullPath(TempDirName + "\\");
            string fullName = Path.GetFullPath(TempDirName + "\\word\\" + name);
            if (!fullName.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("File is outside the document folder: " + name);
            }
            BinaryReader br =
                new BinaryReader(File.Open(fullName, FileMode.Open));
            // Reads the whole file in one call, with the stream length cast to int.
            byte[] data = br.ReadBytes((int)br.BaseStream.Length);
            br.Close();
            return data;
        }

        /// <summary>
        /// Zapíše obsah data do nového souboru v podsložce word/wordSubfolder.
        /// </summary>
        /// <param name="name">Jméno souboru</param>
        /// <param name="wordSubfolder">Podsložka ve word/</param>
        /// <param name="data">Obsah souboru</param>
        private void SaveFileContent(string name, string wordSubfolder, byte[] data)
        {
            // The subfolder is created on demand. Because of CreateNew, the write throws if a file
            // with that name already exists.
            DirectoryInfo di = new DirectoryInfo(TempDirName + "\\word\\" + wordSubfolder);
            if (!di.Exists)
            {
                di.Create();
            }
            BinaryWriter bw = new BinaryWriter(File.Open(TempDirName + "\\word\\" + wordSubfolder + "\\" + name, FileMode.CreateNew));
            bw.Write(data);
            bw.Flush();
            bw.Close();
        }

        /// <summary>
        /// Appends a Relationship with Id, Type and Target in the package relationships namespace,
        /// then saves the relationships part straight away. The new reference is therefore on disk
        /// even before WriteData runs.
        /// </summary>
        private void AddWordRel(string id, string type, string target)
        {
            XmlNode xn = XmlDocSelectSingleNode(RootWordRels, "/rr:Relationships");
            XmlElement xeM = RootWordRels.CreateElement("Relationship", NS_RR);
            XmlAttribute xa = RootWordRels.CreateAttribute("Id");
            xa.Value = id;
            xeM.Attributes.Append(xa);
            xa = RootWordRels.CreateAttribute("Type");
            xa.Value = type;
            xeM.Attributes.Append(xa);
            xa = RootWordRels.CreateAttribute("Target");
            xa.Value = target;
            xeM.Attributes.Append(xa);
            xn.AppendChild(xeM);
            XmlDocWriteToFile(RootWordRels, "word\\_rels\\document.xml.rels");
        }


        /// <summary>
        /// Writes footers and headers to part names recomputed by index from the content types,
        /// then writes the main document. This matches the load order only while the content-types
        /// overrides are unchanged. Relationship and footnote parts are not written here, because
        /// the copy methods save them as they change.
        /// </summary>
        protected override void WriteData()
        {
            // uložení footer, header, document
            for (int i = 0; i < this.XdFooters.Length; i++)
            {
                this.XmlDocWriteToFile(XdFooters[i], this.GetFooterFN(i));
            }
            for (int i = 0; i < this.XdHeaders.Length; i++)
            {
                this.XmlDocWriteToFile(XdHeaders[i], GetHeaderFN(i));
            }
            this.XmlDocWriteToFile(XdDocument, this.GetDocumentFN());
        }


        /// <summary>
        /// Border width used by SetCellBorder; Undefined means that side is left unchanged.
        /// </summary>
        public enum BorderStyle { Undefined, HalfPoint, OnePoint, OneAndHalfPoint };
        /// <summary>
        /// Per-side border widths for one cell; every side starts as Undefined.
        /// </summary>
        public class CellBorder
        {
            public BorderStyle top = BorderStyle.Undefined, bottom = BorderStyle.Undefined, left = BorderStyle.Undefined, right = BorderStyle.Undefined;
        }
        /// <summary>
        /// Input for AddText: an optional paragraph style, plus rows that become lines separated by
        /// breaks.
        /// </summary>
        public struct Paragraph
        {
            public string StyleName;
            public Row[] Rows;
        };
        public struct Paragraph2
        {
            public string StyleName;
            public Row2[] Rows;
        };
        public struct Row
        {
            public Text[] Texts;
        };
        /// <summary>
        /// tabAfter adds a separate tab run after the row's texts in AddText2.
        /// </summary>
        public struct Row2
        {
            public Text2[] Texts;
            public bool tabAfter;
        };
        public struct Text
        {
            public string StyleName;
            public string TextContent;
        };
        /// <summary>
        /// Formatting, breaks and bookmark names for one run built by AddText2. Bookmark names are
        /// resolved through GetBookmarkNodes in the bookmark source document.
        /// </summary>
        public struct Text2
        {
            public string StyleName;
            public bool bold, italic, underline,
                preserveSpace, // zachová všechny mezery
                breakAfter, //zalomení řádku
                columnBreakBefore, //columnbreak
                columnBreakAfter,
                pageBreakBefore, // nastaví odstavci pageBreakBefore
                pageBreakAfter,
                tabAfter;
            public string bookmarkBefore, bookmarkAfter, TextContent;
        };
    }
}
