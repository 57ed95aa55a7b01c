/*
 * Tests DOCX against small packages whose XML is written inline. The tests cover opening and
 * saving, substituting #name# placemarks, and inserting text, tables and table rows before
 * placemarks. They also cover bookmarks and copying blocks, images, links and footnotes from
 * another document. Each test opens its package in a new directory, calls DOCX methods in order,
 * and reads the saved parts back with XPath through the Pkg helpers to compare them with expected
 * strings. The string helpers here build the body markup: a centred placemark paragraph,
 * bookmarked blocks, tables from comma lists, and footnote parts with their relationships.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using cz.belletix.OpenXML.LibXLSX;
using Xunit;
using static cz.belletix.OpenXML.Tests.Pkg;

namespace cz.belletix.OpenXML.Tests
{
    public class DocxTests
    {
        /// <summary>
        /// A centred placemark paragraph with #m# in its first run and " tail" in a second run, so
        /// tests can see which parts of the paragraph the copies keep.
        /// </summary>
        const string Mark = "<w:p><w:pPr><w:jc w:val=\"center\"/></w:pPr><w:r><w:t>#m#</w:t></w:r><w:r><w:t xml:space=\"preserve\"> tail</w:t></w:r></w:p>";
        /// <summary>
        /// A relationship rIdImg to media/image1.png, the id that the drawing markup in the tests
        /// embeds.
        /// </summary>
        const string Image = "<Relationship Id=\"rIdImg\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"media/image1.png\"/>";

        /// <summary>
        /// extra holds part names and contents in pairs, as the calls below pass them.
        /// </summary>
        static DOCX Open(string body, string rels = "", params string[] extra)
        {
            return new DOCX(NewDir(), Docx(body, rels, extra));
        }

        static string Block(string name, string content)
        {
            // Both bookmark markers share id 7 and sit in paragraphs of their own, so the
            // bookmark's contents are just the content paragraphs.
            return "<w:p><w:bookmarkStart w:id=\"7\" w:name=\"" + name + "\"/></w:p>" + content + "<w:p><w:bookmarkEnd w:id=\"7\"/></w:p>";
        }

        static string Footnotes(string notes)
        {
            return "<w:footnotes" + WNs + ">" + notes + "</w:footnotes>";
        }

        /// <summary>Footnote relationships: a web link "http://{id}.example/" for each id.</summary>
        static string FootnoteRels(params string[] ids)
        {
            // The links a, b and n let the footnote test see which relationships follow a copied
            // footnote.
            return "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + string.Concat(ids.Select(id => "<Relationship Id=\"" + id +
                "\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink\" Target=\"http://" + id + ".example/\" TargetMode=\"External\"/>")) + "</Relationships>";
        }

        static string Tbl(params string[] rows)
        {
            // Rows are cell lists split on commas. A cell written B also gets a double top border
            // of size 2, which the border test expects to survive.
            return "<w:tbl>" + string.Concat(rows.Select(r => "<w:tr>" + string.Concat(r.Split(',').Select(c =>
                "<w:tc><w:tcPr>" + (c == "B" ? "<w:tcBorders><w:top w:val=\"double\" w:sz=\"2\"/></w:tcBorders>" : "") + "</w:tcPr>" + P(c) + "</w:tc>")) + "</w:tr>")) + "</w:tbl>";
        }

        [Fact]
        public void OpensTemplateFileOrBytesAndSavesAPackageThatOpensAgain()
        {
            string dir = NewDir();
            File.WriteAllBytes(Path.Combine(dir, "t.docx"), Docx(P("Hello #m#")));
            // The three-argument constructor reads t.docx from the given folder, and the saved
            // bytes then open through the byte-array constructor.
            byte[] saved = new DOCX(NewDir(), dir, "t.docx").GetOpenXMLFile();

            var again = new DOCX(NewDir(), saved);
            Assert.True(again.PlaceMarkExists("m"));
            Assert.Equal("Hello #m#", Texts(Part(again.GetOpenXMLFile(), "word/document.xml")));
        }

        [Fact]
        public void SubstituteReplacesMarksInBodyHeadersAndFootersAndTextToFooterOnlyInFooters()
        {
            var doc = Open(P("Dear #who#, #n# #other#"));
            doc.Substitute(new Dictionary<string, string> { { "who", "Ann" }, { "n", "1" } });
            byte[] pkg = doc.GetOpenXMLFile();
            // Keys carry no hashes, and #other#, which has no entry, is left as it is.
            Assert.Equal("Dear Ann, 1 #other#", Texts(Part(pkg, "word/document.xml")));
            // The assertions expect #who# in the header and footer parts of the built package to
            // be replaced as well.
            Assert.Equal("Head Ann", Texts(Part(pkg, "word/header1.xml"), "//w:p"));
            Assert.Equal("Foot Ann", Texts(Part(pkg, "word/footer1.xml"), "//w:p"));

            doc = Open(P("Dear #who#"));
            // TextToFooter changes footers only, so the body and header keep #who#.
            doc.TextToFooter("who", "Bob");
            pkg = doc.GetOpenXMLFile();
            Assert.Equal("Dear #who#", Texts(Part(pkg, "word/document.xml")));
            Assert.Equal("Head #who#", Texts(Part(pkg, "word/header1.xml"), "//w:p"));
            Assert.Equal("Foot Bob", Texts(Part(pkg, "word/footer1.xml"), "//w:p"));
        }

        [Fact]
        public void PlacemarkParagraphsAreFoundStyledBrokenAndDeleted()
        {
            var doc = Open(P("first") + Mark + P("#gone#"));
            Assert.True(doc.PlaceMarkExists("m"));
            Assert.False(doc.PlaceMarkExists("x"));

            doc.SetParagraphStyle("m", "Heading1");
            // A new paragraph holding only a page-break run goes in before the placemark
            // paragraph, which makes that paragraph p[2] with empty text.
            doc.InsertPageBreakBeforePlacemark("m");
            doc.DeletePlaceMark("gone");
            Assert.False(doc.PlaceMarkExists("gone"));
            // DeletePlaceMark removes the whole paragraph, so a second call throws. The message is
            // the same one AddText gives on an unknown mark.
            Assert.Equal("Place mark not found!", Assert.Throws<Exception>(() => doc.DeletePlaceMark("gone")).Message);
            Assert.Equal("Place mark not found!", Assert.Throws<Exception>(() => doc.AddText("x", "a")).Message);

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            Assert.Equal("first |  | #m# tail", Texts(xml));
            Assert.Equal("r", Shape(xml, "/w:document/w:body/w:p[2]"));
            Assert.Equal("br:page", Shape(xml, "/w:document/w:body/w:p[2]/w:r"));
            // The style takes the place of all paragraph properties, the alignment too.
            Assert.Equal("pStyle", Shape(xml, "/w:document/w:body/w:p[3]/w:pPr"));
            Assert.Equal("Heading1", Texts(xml, "//w:p[3]/w:pPr/w:pStyle/@w:val"));
        }

        [Fact]
        public void AddTextPutsCopiesOfThePlacemarkParagraphBeforeIt()
        {
            var doc = Open("<w:p><w:pPr><w:pStyle w:val=\"Body\"/></w:pPr><w:r><w:t>#m#</w:t></w:r><w:r><w:t xml:space=\"preserve\"> tail</w:t></w:r></w:p>");
            // Each string becomes a copy of the placemark paragraph, with its style and " tail"
            // run, and with #m# replaced. The copies go before the placemark in call order.
            doc.AddText("m", "one", "two");
            // A DOCX.Paragraph builds its own runs, so its style Quote is used and the tail is not
            // carried over.
            doc.AddText("m", new DOCX.Paragraph
            {
                StyleName = "Quote",
                Rows = new[] {
                    new DOCX.Row { Texts = new[] { new DOCX.Text { TextContent = "r1", StyleName = "Strong" }, new DOCX.Text { TextContent = "b" } } },
                    new DOCX.Row { Texts = new[] { new DOCX.Text { TextContent = "r2" } } } }
            });
            // With all four flags on, the run gets bold, italic, single underline and xml:space
            // preserve. With all four off, AddText2 writes a bare text run. Both keep the Body
            // style but not the tail.
            doc.AddText("m", " spaced ", true, true, true, true);
            doc.AddText2("m", "plain", false, false, false, false);

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            Assert.Equal("one tail | two tail | r1br2 |  spaced  | plain | #m# tail", Texts(xml));
            Assert.Equal("Body | Body | Quote | Body | Body | Body", Texts(xml, "//w:pStyle/@w:val"));
            // Rows after the first begin with a line break.
            Assert.Equal("rPr,t / t / br,t", Shape(xml, "//w:p[3]/w:r"));
            Assert.Equal("Strong", Texts(xml, "//w:p[3]/w:r/w:rPr/w:rStyle/@w:val"));
            Assert.Equal("b,i,u", Shape(xml, "//w:p[4]/w:r/w:rPr"));
            Assert.Equal("single", Texts(xml, "//w:p[4]/w:r/w:rPr/w:u/@w:val"));
            Assert.Equal("preserve", Texts(xml, "//w:p[4]/w:r/w:t/@xml:space"));
            Assert.Equal("t", Shape(xml, "//w:p[5]/w:r"));
        }

        [Fact]
        public void AddText2BuildsRunsWithStylesBreaksTabsAndBookmarkContentsOfAnotherDocument()
        {
            var src = Open(Block("bm", P("inside")));
            var doc = Open(Mark);
            // Bookmark bm is read from src, and its paragraph is copied into each run that asks
            // for it.
            doc.AddText2(src, "m", new DOCX.Paragraph2
            {
                StyleName = "Body",
                Rows = new[] {
                    new DOCX.Row2 { tabAfter = true, Texts = new[] {
                        new DOCX.Text2 { TextContent = "a", StyleName = "Heading1", bold = true, bookmarkBefore = "bm", columnBreakBefore = true, pageBreakBefore = true },
                        new DOCX.Text2 { TextContent = "b", StyleName = "sirosX", italic = true, underline = true, breakAfter = true, pageBreakBefore = true } } },
                    new DOCX.Row2 { Texts = new[] {
                        new DOCX.Text2 { TextContent = " c ", StyleName = "OwnChar", preserveSpace = true, columnBreakAfter = true, pageBreakAfter = true, bookmarkAfter = "bm" } } } }
            });

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            // A StyleName replaces the placemark paragraph's properties, so Mark's jc is gone
            // here.
            Assert.Equal("Body", Texts(xml, "/w:document/w:body/w:p[1]/w:pPr/w:pStyle/@w:val"));
            // pageBreakBefore is a paragraph property, set once however many texts ask for it.
            Assert.Equal("pStyle,pageBreakBefore", Shape(xml, "/w:document/w:body/w:p[1]/w:pPr"));
            // Within a run the bookmark contents come first, then the column break, then the text.
            // After the text come the line break or bookmark contents, then the column break, then
            // the page break. tabAfter adds a separate tab run after its row's texts.
            Assert.Equal("rPr,p,br:column,t / rPr,t,br / tab / rPr,t,p,br:column,br:page", Shape(xml, "/w:document/w:body/w:p[1]/w:r"));
            // A run style gets "Char" unless it starts with "siros" or ends with "Char" already.
            Assert.Equal("Heading1Char | sirosX | OwnChar", Texts(xml, "/w:document/w:body/w:p[1]/w:r/w:rPr/w:rStyle/@w:val"));
            Assert.Equal("rStyle,b / rStyle,i,u / rStyle", Shape(xml, "/w:document/w:body/w:p[1]/w:r/w:rPr"));
            // Both texts that name bm get a copy.
            Assert.Equal("inside | inside", Texts(xml, "/w:document/w:body/w:p[1]/w:r/w:p"));
            Assert.Equal("preserve", Texts(xml, "/w:document/w:body/w:p[1]/w:r[4]/w:t/@xml:space"));
            // src still has its bookmarked paragraph, so the contents are copied, not moved.
            Assert.Equal("inside", Texts(Part(src.GetOpenXMLFile(), "word/document.xml"), "/w:document/w:body/w:p[2]"));
        }

        [Fact]
        public void AddText2WithoutSourceDocumentTakesBookmarkContentsFromThisOne()
        {
            var doc = Open(Mark + Block("bm", P("inside")));
            doc.AddText2("m", new DOCX.Paragraph2
            {
                Rows = new[] { new DOCX.Row2 { tabAfter = true, Texts = new[] {
                    new DOCX.Text2 { TextContent = "a", StyleName = "Note", underline = true, bookmarkBefore = "bm", pageBreakBefore = true, breakAfter = true, columnBreakAfter = true },
                    new DOCX.Text2 { TextContent = "b", StyleName = "sirosY", pageBreakBefore = true, columnBreakBefore = true, pageBreakAfter = true } } } }
            });

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            // Without a StyleName the placemark's jc stays, and pageBreakBefore follows it.
            Assert.Equal("jc,pageBreakBefore", Shape(xml, "/w:document/w:body/w:p[1]/w:pPr"));
            // breakAfter together with columnBreakAfter gives br and then br:column, and
            // columnBreakBefore comes ahead of the text.
            Assert.Equal("rPr,p,t,br,br:column / rPr,br:column,t,br:page / tab", Shape(xml, "/w:document/w:body/w:p[1]/w:r"));
            Assert.Equal("NoteChar | sirosY", Texts(xml, "/w:document/w:body/w:p[1]/w:r/w:rPr/w:rStyle/@w:val"));
            Assert.Equal("rStyle,u / rStyle", Shape(xml, "/w:document/w:body/w:p[1]/w:r/w:rPr"));
            Assert.Equal("inside", Texts(xml, "/w:document/w:body/w:p[1]/w:r[1]/w:p"));
        }

        [Fact]
        public void AddTableFillsACopyOfTheTemplateTableBeforeThePlacemark()
        {
            var data = new DataTable();
            data.Columns.Add("A").Caption = "ColA";
            data.Columns.Add("B", typeof(object)).Caption = "ColB";
            data.Rows.Add("a0", "b0");
            data.Rows.Add("a1", new[] { "x", "y" });
            data.Rows.Add("a2", "b2");
            // In the template table the first row holds #tbl#, followed by a middle row and a last
            // row. The placemark #place# is a separate paragraph.
            var doc = Open(Tbl("#tbl#,h2", "m1,m2", "l1,l2") + P("#place#"));
            // true adds a header row built from the column captions.
            doc.AddTable("tbl", "place", data, true);
            doc.DeleteTableTemplate("tbl");

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            // After DeleteTableTemplate only the filled copy remains. It sits before the #place#
            // paragraph, which stays.
            Assert.Equal("tbl,p,sectPr", Shape(xml, "/w:document/w:body"));
            Assert.Equal("ColA,ColB | a0,b0 | a1,xy | a2,b2", Rows(xml, "//w:tbl"));
            // A string[] value becomes one paragraph per string.
            Assert.Equal("x | y", Texts(xml, "//w:tr[3]/w:tc[2]/w:p"));

            doc = Open(Tbl("#tbl#,h2", "l1,l2") + P("#place#"));
            // A template with two rows throws.
            Assert.Equal("Template table must have 3 rows!", Assert.Throws<Exception>(() => doc.AddTable("tbl", "place", data, true)).Message);
        }

        [Theory]
        [InlineData(false, 0, "")]
        [InlineData(true, 0, "ColA,ColB")]
        [InlineData(false, 1, "a0,b0")]
        [InlineData(true, 1, "ColA,ColB | a0,b0")]
        [InlineData(false, 2, "a0,b0 | a1,b1")]
        [InlineData(false, 5, "a0,b0 | a1,b1 | a2,b2 | a3,b3 | a4,b4")]
        public void AddTableFillsEveryTableRowAndLeavesNoTemplateRow(bool header, int rows, string expected)
        {
            var data = new DataTable();
            data.Columns.Add("A").Caption = "ColA";
            data.Columns.Add("B").Caption = "ColB";
            for (int i = 0; i < rows; i++) data.Rows.Add("a" + i, "b" + i);
            var doc = Open(Tbl("#tbl#,h2", "m1,m2", "l1,l2") + P("#place#"));
            // Every case matches exactly the header and data rows, so no template text (#tbl#, m1,
            // l1) survives, even with zero or one data row.
            doc.AddTable("tbl", "place", data, header);
            doc.DeleteTableTemplate("tbl");

            Assert.Equal(expected, Rows(Part(doc.GetOpenXMLFile(), "word/document.xml"), "//w:tbl"));
        }

        [Fact]
        public void TableRowTemplatesAddRowsWithTextsAndShadeAndAreListedAndDeleted()
        {
            // A row holding #name# in a cell is a row template. #out# sits in a plain paragraph,
            // so it is neither a template nor has a template parent.
            var doc = Open(Tbl("H1,H2", "#rowA#,a", "#rowB#,b") + P("#out#"));
            Assert.True(doc.TableRowTemplateExists("rowA"));
            Assert.False(doc.TableRowTemplateExists("nope"));
            Assert.False(doc.TableRowTemplateExists("out"));
            Assert.Null(doc.TableRowTemplateParentNode("out"));
            // The list holds every template of the table that contains rowB, in row order.
            Assert.Equal(new[] { "rowA", "rowB" }, doc.GetTableRowTemplates("rowB"));
            Assert.Equal("w:tbl", doc.TableRowTemplateParentNode("rowB").Name);
            Assert.Null(doc.TableRowTemplateParentNode("nope"));

            doc.AddTableRow("rowA", new[] { "a1", "a2" }, null, false);
            // The two-name overload copies rowB but places the copy before the rowA template, so
            // all new rows gather above rowA in call order.
            doc.AddTableRow("rowB", "rowA", new[] { "b1", "b2" }, null, false);
            // With one text for two cells the second cell keeps the template's text, giving s1,a.
            // The shade colour fills every cell of the new row.
            doc.AddTableRowShade("rowA", new[] { "s1" }, null, false, "FF0000");
            doc.AddTableRowShade("rowB", "rowA", new[] { "c1" }, null, false, "00FF00");
            doc.DeleteTableRowTemplate("rowA");
            doc.DeleteTableRowTemplate("rowB");
            // Both templates are gone, so deleting rowA again throws.
            Assert.Throws<Exception>(() => doc.DeleteTableRowTemplate("rowA"));

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            Assert.Equal("H1,H2 | a1,a2 | b1,b2 | s1,a | c1,b", Rows(xml, "//w:tbl"));
            Assert.Equal("FF0000 | FF0000 | 00FF00 | 00FF00", Texts(xml, "//w:tr/w:tc/w:tcPr/w:shd/@w:fill"));
        }

        [Fact]
        public void RowBordersGoPerCellAndTheLastOneRepeatsOnlyWithCopyLastBorder()
        {
            // One row template of three cells, where the middle cell has the double top border
            // from Tbl.
            var doc = Open(Tbl("#r#,B,c"));
            var borders = new[] {
                new DOCX.CellBorder { top = DOCX.BorderStyle.HalfPoint },
                new DOCX.CellBorder { bottom = DOCX.BorderStyle.OneAndHalfPoint, left = DOCX.BorderStyle.OnePoint } };
            // There are two borders for three cells. With copyLastBorder true, the third cell
            // reuses the second border.
            doc.AddTableRow("r", null, borders, true);
            doc.AddTableRow("r", "r", null, borders, false);

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            // An Undefined side keeps what the template has (the second cell's double top).
            Assert.Equal("top / top,bottom,left / bottom,left", Shape(xml, "//w:tr[1]/w:tc/w:tcPr/w:tcBorders"));
            // HalfPoint, OneAndHalfPoint and OnePoint are expected as sizes 4, 12 and 8. The 2 is
            // the template's double top, kept in cell two.
            Assert.Equal("4 | 2 | 12 | 8 | 12 | 8", Texts(xml, "//w:tr[1]//w:tcBorders/*/@w:sz"));
            Assert.Equal("single | double | single | single | single | single", Texts(xml, "//w:tr[1]//w:tcBorders/*/@w:val"));
            // The second call's row, made without copyLastBorder, leaves the third cell with no
            // tcBorders.
            Assert.Equal("top / top,bottom,left", Shape(xml, "//w:tr[2]/w:tc/w:tcPr/w:tcBorders"));
        }

        [Fact]
        public void BookmarksAreCheckedListedAndRemoved()
        {
            var doc = Open(P("before") + Block("blk", P("in1") + P("in2")) + P("after"));
            // CheckBookmarks is true only when every name given exists.
            Assert.True(doc.CheckBookmarks(new[] { "blk" }));
            Assert.False(doc.CheckBookmarks(new[] { "blk", "none" }));
            Assert.Equal(new[] { "in1", "in2" }, doc.GetBookmarkNodes("blk").Cast<XmlNode>().Select(n => n.InnerText));

            // The inner paragraphs and both markers go, and the assertions expect one empty
            // paragraph between before and after.
            doc.RemoveBookmarkNodes("blk");
            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            Assert.Equal("before |  | after", Texts(xml));
            Assert.Empty(Nodes(xml, "//w:bookmarkStart | //w:bookmarkEnd"));
        }

        [Fact]
        public void InsertBeforePlacemarkCopiesABlockWithItsImageHyperlinkAndFootnote()
        {
            const string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
            var src = Open(P("x") + Block("blk",
                "<w:p><w:r><w:drawing><a:graphic><a:graphicData><a:blip r:embed=\"rIdImg\"/></a:graphicData></a:graphic></w:drawing></w:r>" +
                "<w:hyperlink r:id=\"rIdLink\"><w:r><w:t>link</w:t></w:r></w:hyperlink><w:hyperlink w:anchor=\"x\"><w:r><w:t>+</w:t></w:r></w:hyperlink>" +
                "<w:r><w:footnoteReference w:id=\"1\"/></w:r>" +
                "<w:r><w:object><o:OLEObject r:id=\"rIdOle\"/></w:object></w:r></w:p>"),
                Image + "<Relationship Id=\"rIdLink\" Type=\"" + Rel + "hyperlink\" Target=\"http://example.org/\" TargetMode=\"External\"/>",
                "word/media/image1.png", "NEW",
                "word/footnotes.xml", Footnotes("<w:footnote w:id=\"1\"><w:p><w:hyperlink r:id=\"a\"><w:r><w:t>note</w:t></w:r></w:hyperlink>" +
                    "<w:hyperlink r:id=\"b\"><w:r><w:t xml:space=\"preserve\"> one</w:t></w:r></w:hyperlink></w:p></w:footnote>" +
                    "<w:footnote w:id=\"2\"><w:p><w:hyperlink r:id=\"n\"><w:r><w:t>n</w:t></w:r></w:hyperlink></w:p></w:footnote>"),
                "word/_rels/footnotes.xml.rels", FootnoteRels("a", "b", "n"));
            // The target already has its own image1.png and footnote 1, so copied parts need new
            // names and ids.
            var doc = Open(Mark, "", "word/media/image1.png", "OLD",
                "word/footnotes.xml", Footnotes("<w:footnote w:id=\"1\">" + P("mine") + "</w:footnote>"), "word/_rels/footnotes.xml.rels", FootnoteRels());

            // Copies bookmark blk from src, with the parts it refers to, in before the #m#
            // paragraph.
            doc.InsertBeforePlacemark(src, "blk", "m");

            byte[] pkg = doc.GetOpenXMLFile();
            var xml = Part(pkg, "word/document.xml");
            var rels = Part(pkg, "word/_rels/document.xml.rels");
            Assert.Equal("link+ | #m# tail", Texts(xml));
            // The image is stored as image10.png and OLD image1.png is left untouched. Its
            // relationship id is the old id followed by the new file name.
            Assert.Equal("rIdImgimage10.png", Texts(xml, "//a:blip/@r:embed"));
            Assert.Equal("media/image10.png", Texts(rels, "//rr:Relationship[@Id='rIdImgimage10.png']/@Target"));
            Assert.Equal("NEW", Raw(pkg, "word/media/image10.png"));
            Assert.Equal("OLD", Raw(pkg, "word/media/image1.png"));
            Assert.Equal("image/png", Texts(Part(pkg, "[Content_Types].xml"), "//ct:Default[@Extension='png']/@ContentType"));
            // Only the hyperlink with r:id gets a new relationship, rIdLink followed by hl0. The
            // anchor link "+" needs none and is kept as text.
            Assert.Equal("rIdLinkhl0", Texts(xml, "//w:hyperlink/@r:id"));
            Assert.Equal("http://example.org/,External", Texts(rels, "//rr:Relationship[@Id='rIdLinkhl0']/@Target") + "," + Texts(rels, "//rr:Relationship[@Id='rIdLinkhl0']/@TargetMode"));
            // The copied footnote is appended as id 2, after the target's own footnote 1, and the
            // reference points to it.
            Assert.Equal("2", Texts(xml, "//w:footnoteReference/@w:id"));
            Assert.Equal("mine | note one", Texts(Part(pkg, "word/footnotes.xml"), "//w:footnote"));
            Assert.Equal("2", Texts(Part(pkg, "word/footnotes.xml"), "//w:footnote[2]/@w:id"));
            // Every link of the copied footnote, and no other, takes its relationship along.
            Assert.Equal("http://a.example/ | http://b.example/", Texts(Part(pkg, "word/_rels/footnotes.xml.rels"), "//rr:Relationship/@Target"));
            // The OLE object is not carried over.
            Assert.Empty(Nodes(xml, "//o:OLEObject | //w:object/*"));
        }

        [Fact]
        public void InsertImagePutsNewImageBytesIntoACopyOfABookmarkedPicture()
        {
            string picture = Block("pic", "<w:p><w:r><w:drawing><wp:inline><wp:extent cx=\"1\" cy=\"1\"/><a:graphic><a:graphicData>" +
                "<a:blip r:embed=\"rIdImg\"/><a:xfrm><a:ext cx=\"1\" cy=\"1\"/></a:xfrm></a:graphicData></a:graphic></wp:inline></w:drawing></w:r></w:p>");
            var doc = Open(Mark + picture, Image, "word/media/image1.png", "OLD");
            // 2.5 cm and 4 cm give 900000 and 1440000 EMU, set in both wp:extent and a:ext.
            doc.InsertImage("pic", "m", Encoding.ASCII.GetBytes("SIZED"), 2.5, 4);
            // Without sizes the copy keeps the template's extents of 1.
            doc.InsertImage("pic", "m", Encoding.ASCII.GetBytes("PLAIN"));

            byte[] pkg = doc.GetOpenXMLFile();
            var xml = Part(pkg, "word/document.xml");
            // The copies go before #m# in call order, ahead of the bookmarked original, which
            // keeps rIdImg and image1.png.
            Assert.Equal("rIdImgimage10.png | rIdImgimage11.png | rIdImg", Texts(xml, "//a:blip/@r:embed"));
            // Centimetres become EMU, 360000 to the centimetre.
            Assert.Equal("900000,1440000 | 1,1 | 1,1", string.Join(" | ", Nodes(xml, "//wp:extent").Cast<XmlElement>().Select(e => e.GetAttribute("cx") + "," + e.GetAttribute("cy"))));
            Assert.Equal("900000,1440000 | 1,1 | 1,1", string.Join(" | ", Nodes(xml, "//a:ext").Cast<XmlElement>().Select(e => e.GetAttribute("cx") + "," + e.GetAttribute("cy"))));
            Assert.Equal("SIZED,PLAIN,OLD", Raw(pkg, "word/media/image10.png") + "," + Raw(pkg, "word/media/image11.png") + "," + Raw(pkg, "word/media/image1.png"));
            Assert.Equal("media/image10.png | media/image11.png", Texts(Part(pkg, "word/_rels/document.xml.rels"), "//rr:Relationship[starts-with(@Id,'rIdImgimage')]/@Target"));

            var other = Open(Mark);
            // When the template picture is in another document, the new bytes are stored as
            // image1.png and the id is rIdImgimage1.png.
            other.InsertImage(new DOCX(NewDir(), Docx(picture, Image, "word/media/image1.png", "OLD")), "pic", "m", Encoding.ASCII.GetBytes("NEW"));
            pkg = other.GetOpenXMLFile();
            Assert.Equal("rIdImgimage1.png", Texts(Part(pkg, "word/document.xml"), "//a:blip/@r:embed"));
            Assert.Equal("NEW", Raw(pkg, "word/media/image1.png"));
            Assert.Equal("image/png", Texts(Part(pkg, "[Content_Types].xml"), "//ct:Default[@Extension='png']/@ContentType"));
        }

        [Fact]
        public void PackagePartsAreReadByRelationshipFootnoteAndFileName()
        {
            var doc = Open(P("x"), Image, "word/media/image1.png", "IMG",
                "word/footnotes.xml", Footnotes("<w:footnote w:id=\"1\">" + P("note") + "</w:footnote>"));
            // rIdH is a relationship of the built package, pointing at header1.xml.
            Assert.Equal("header1.xml", doc.GetRelationship("rIdH").Attributes["Target"].Value);
            Assert.Null(doc.GetRelationship("nope"));
            Assert.Equal("media/image1.png", doc.GetRelationshipTarget("rIdImg"));
            // An unknown id gives an empty target, while GetRelationship gives null.
            Assert.Equal("", doc.GetRelationshipTarget("nope"));
            Assert.Equal("note", doc.GetFootnote("1").InnerText);
            Assert.Null(doc.GetFootnote("9"));
            // GetFileContent takes a path relative to the word folder, the same way relationship
            // targets are written.
            Assert.Equal("IMG", Encoding.ASCII.GetString(doc.GetFileContent("media/image1.png")));
            // A path with ../ segments, here ../../outside.png, throws IOException.
            Assert.Throws<IOException>(() => doc.GetFileContent("../../outside.png"));
        }
    }
}
