/*
 * Builds the small Office Open XML packages the tests feed to the library and reads the packages
 * it returns. Zip turns an alternating list of part names and texts into zip bytes, and Docx and
 * Xlsx use it to lay out fixed template parts, followed by any extra pairs the caller passes. Raw
 * and Part open a returned package and pull one part out as text or as an XmlDocument. Nodes,
 * Shape, Rows and Texts run prefixed XPath through the manager from Ns and flatten what they find
 * into one string, so a test can check a whole structure with a single Assert.Equal.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;

namespace cz.belletix.OpenXML.Tests
{
    /// <summary>
    /// Builds small template packages from XML text and reads back the packages the library returns.
    /// </summary>
    static class Pkg
    {
        /// <summary>
        /// The XML declaration that starts every generated part.
        /// </summary>
        const string Decl = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";
        /// <summary>
        /// Namespace of relationship parts. Ns registers it as "rr" because "r" is already taken by
        /// the officeDocument relationships namespace.
        /// </summary>
        const string Rels = "http://schemas.openxmlformats.org/package/2006/relationships";
        /// <summary>
        /// A relationship Type is this prefix plus a short name such as "header" or "worksheet".
        /// </summary>
        const string RelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        const string Ct = "application/vnd.openxmlformats-officedocument.";
        /// <summary>
        /// Namespace declarations spliced into the start tags of the document, header and footer
        /// roots, so all the prefixes the tests use are declared in each part.
        /// </summary>
        public const string WNs = " xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"" +
            " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"" +
            " xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"" +
            " xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"" +
            " xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\"";

        /// <summary>
        /// Each call makes a new directory under the temp path, named by a GUID in "N" format, and
        /// returns its full path. Nothing here deletes it.
        /// </summary>
        public static string NewDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cz.belletix.OpenXML.Tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>Pairs of part name and part text.</summary>
        public static byte[] Zip(params string[] parts)
        {
            // The archive is opened with leaveOpen true, because it writes its central directory
            // only when disposed. ToArray is therefore called after the using block, on the
            // still-open stream.
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                // Even indexes hold part names and odd indexes hold their texts. With an odd
                // count, parts[i + 1] throws on the last name.
                for (int i = 0; i < parts.Length; i += 2)
                {
                    // Disposing the writer closes the entry stream before the next CreateEntry,
                    // which matters because Create mode allows only one open entry stream at a
                    // time.
                    using (var w = new StreamWriter(zip.CreateEntry(parts[i]).Open())) w.Write(parts[i + 1]);
                }
            }
            return ms.ToArray();
        }

        /// <summary>
        /// xml:space="preserve" keeps leading and trailing spaces of the text. The text is inserted
        /// as is, without escaping.
        /// </summary>
        public static string P(string text)
        {
            return "<w:p><w:r><w:t xml:space=\"preserve\">" + text + "</w:t></w:r></w:p>";
        }

        /// <summary>
        /// A Word package: the body, a header "Head #who#", a footer "Foot #who#", extra
        /// relationships of word/document.xml and extra parts (name, text pairs).
        /// </summary>
        public static byte[] Docx(string body, string rels = "", params string[] extra)
        {
            // The png Default content type is added only when the extra relationships mention
            // ".png", so image parts passed in extra get a content type. The sectPr after the
            // caller's body ties the header and footer in through rIdH and rIdF.
            return Zip(new[] {
                "[Content_Types].xml", Decl + "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    (rels.Contains(".png") ? "<Default Extension=\"png\" ContentType=\"image/png\"/>" : "") +
                    "<Override PartName=\"/word/document.xml\" ContentType=\"" + Ct + "wordprocessingml.document.main+xml\"/>" +
                    "<Override PartName=\"/word/header1.xml\" ContentType=\"" + Ct + "wordprocessingml.header+xml\"/>" +
                    "<Override PartName=\"/word/footer1.xml\" ContentType=\"" + Ct + "wordprocessingml.footer+xml\"/></Types>",
                "_rels/.rels", Decl + "<Relationships xmlns=\"" + Rels + "\"><Relationship Id=\"rId1\" Type=\"" + RelType + "officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                "word/_rels/document.xml.rels", Decl + "<Relationships xmlns=\"" + Rels + "\">" +
                    "<Relationship Id=\"rIdH\" Type=\"" + RelType + "header\" Target=\"header1.xml\"/>" +
                    "<Relationship Id=\"rIdF\" Type=\"" + RelType + "footer\" Target=\"footer1.xml\"/>" + rels + "</Relationships>",
                "word/document.xml", Decl + "<w:document" + WNs + "><w:body>" + body +
                    "<w:sectPr><w:headerReference w:type=\"default\" r:id=\"rIdH\"/><w:footerReference w:type=\"default\" r:id=\"rIdF\"/></w:sectPr></w:body></w:document>",
                "word/header1.xml", Decl + "<w:hdr" + WNs + ">" + P("Head #who#") + "</w:hdr>",
                "word/footer1.xml", Decl + "<w:ftr" + WNs + ">" + P("Foot #who#") + "</w:ftr>",
            }.Concat(extra).ToArray());
        }

        /// <summary>
        /// An Excel package with the sheets Data (sheet1) and, unless styles is false, Styles
        /// (sheet2), whose cells name the styles Text (s=1), Num (s=2) and Plain (no s).
        /// </summary>
        public static byte[] Xlsx(string data = "<sheetData/>", bool styles = true, params string[] extra)
        {
            // Default spreadsheetml namespace plus the r prefix, which is needed for the r:id
            // attributes.
            const string Main = " xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
            // The styles flag changes only the second sheet's name, to "Other"; its cells stay the
            // same. Cell s values index no styles part, and each t="s" value points into
            // sharedStrings: A1 (s=1) holds 0 = "Text", B1 (s=2) holds 1 = "Num", and C1 holds 2 =
            // "Plain". "Free" sits at index 3 but no cell uses it.
            return Zip(new[] {
                "[Content_Types].xml", Decl + "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"" + Ct + "spreadsheetml.sheet.main+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"" + Ct + "spreadsheetml.worksheet+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet2.xml\" ContentType=\"" + Ct + "spreadsheetml.worksheet+xml\"/>" +
                    "<Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"" + Ct + "spreadsheetml.sharedStrings+xml\"/></Types>",
                "_rels/.rels", Decl + "<Relationships xmlns=\"" + Rels + "\"><Relationship Id=\"rId1\" Type=\"" + RelType + "officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                "xl/workbook.xml", Decl + "<workbook" + Main + "><sheets><sheet name=\"Data\" sheetId=\"1\" r:id=\"rId1\"/>" +
                    "<sheet name=\"" + (styles ? "Styles" : "Other") + "\" sheetId=\"2\" r:id=\"rId2\"/></sheets></workbook>",
                "xl/_rels/workbook.xml.rels", Decl + "<Relationships xmlns=\"" + Rels + "\">" +
                    "<Relationship Id=\"rId1\" Type=\"" + RelType + "worksheet\" Target=\"worksheets/sheet1.xml\"/>" +
                    "<Relationship Id=\"rId2\" Type=\"" + RelType + "worksheet\" Target=\"worksheets/sheet2.xml\"/>" +
                    "<Relationship Id=\"rId3\" Type=\"" + RelType + "sharedStrings\" Target=\"sharedStrings.xml\"/></Relationships>",
                "xl/worksheets/sheet1.xml", Decl + "<worksheet" + Main + ">" + data + "</worksheet>",
                "xl/worksheets/sheet2.xml", Decl + "<worksheet" + Main + "><sheetData><row r=\"1\">" +
                    "<c r=\"A1\" s=\"1\" t=\"s\"><v>0</v></c><c r=\"B1\" s=\"2\" t=\"s\"><v>1</v></c><c r=\"C1\" t=\"s\"><v>2</v></c></row></sheetData></worksheet>",
                "xl/sharedStrings.xml", Decl + "<sst" + Main + "><si><t>Text</t></si><si><t>Num</t></si><si><t>Plain</t></si><si><t>Free</t></si></sst>",
            }.Concat(extra).ToArray());
        }

        /// <summary>
        /// A missing part gives Raw a null, and LoadXml then fails, so absence must be checked with
        /// Raw.
        /// </summary>
        public static XmlDocument Part(byte[] package, string name)
        {
            var doc = new XmlDocument();
            doc.LoadXml(Raw(package, name));
            return doc;
        }

        /// <summary>A part's content as text, or null where the package lacks it.</summary>
        public static string Raw(byte[] package, string name)
        {
            // Read mode is the default. Disposing the archive also disposes the MemoryStream,
            // because leaveOpen is false here.
            using (var zip = new ZipArchive(new MemoryStream(package)))
            {
                // Backslashes are turned into slashes so that entries stored with either separator
                // match. The name must match exactly, case included, and has no leading slash.
                var entry = zip.Entries.FirstOrDefault(e => e.FullName.Replace('\\', '/') == name);
                if (entry == null) return null;
                using (var r = new StreamReader(entry.Open())) return r.ReadToEnd();
            }
        }

        /// <summary>
        /// XPath 1.0 cannot match default-namespace elements without a prefix, so spreadsheet and
        /// content-type elements are reached through "x" and "ct" even though their parts declare
        /// no prefix.
        /// </summary>
        public static XmlNamespaceManager Ns(XmlDocument doc)
        {
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            ns.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            ns.AddNamespace("rr", Rels);
            ns.AddNamespace("ct", "http://schemas.openxmlformats.org/package/2006/content-types");
            ns.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            ns.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            ns.AddNamespace("v", "urn:schemas-microsoft-com:vml");
            ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            ns.AddNamespace("x", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
            return ns;
        }

        /// <summary>
        /// A new namespace manager is built on every call.
        /// </summary>
        public static XmlNodeList Nodes(XmlDocument doc, string xpath)
        {
            return doc.SelectNodes(xpath, Ns(doc));
        }

        /// <summary>
        /// The child elements of each node found, as local names (with ":type" where w:type is
        /// set), joined by "," and the nodes by " / ".
        /// </summary>
        public static string Shape(XmlDocument doc, string xpath)
        {
            const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            // Only element children count, so text and whitespace are skipped. Only a type
            // attribute in the w namespace is appended. A worksheet root can give
            // "sheetData,mergeCells,hyperlinks,pageMargins", and no match gives "".
            return string.Join(" / ", Nodes(doc, xpath).Cast<XmlNode>().Select(n => string.Join(",", n.ChildNodes.OfType<XmlElement>()
                .Select(c => c.LocalName + (c.HasAttribute("type", W) ? ":" + c.GetAttribute("type", W) : "")))));
        }

        /// <summary>The rows of a table, each as its cell texts joined by ",", joined by " | ".</summary>
        public static string Rows(XmlDocument doc, string table)
        {
            // The table argument is an XPath prefix. Only the direct w:tc children of each row are
            // read, and a cell's paragraphs run together with no separator, giving for example
            // "a,b | c,d".
            return string.Join(" | ", Nodes(doc, table + "/w:tr").Cast<XmlNode>().Select(tr => string.Join(",",
                tr.SelectNodes("w:tc", Ns(doc)).Cast<XmlNode>().Select(tc => tc.InnerText))));
        }

        /// <summary>The text of each node found (by default each body paragraph), joined by " | ".</summary>
        public static string Texts(XmlDocument doc, string xpath = "/w:document/w:body/w:p")
        {
            // The XPath may also select attributes, such as "//x:sheet/@name", because an
            // attribute node's InnerText is its value.
            return string.Join(" | ", Nodes(doc, xpath).Cast<XmlNode>().Select(n => n.InnerText));
        }
    }
}
