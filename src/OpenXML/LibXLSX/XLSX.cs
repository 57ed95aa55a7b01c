/*
 * Fills a spreadsheet template in place. The constructor loads the shared strings, the workbook,
 * its relationships and every sheet listed in the workbook into memory, then keeps the sheet named
 * "Styles" only as a style catalogue and removes it from the workbook. WriteCell, MergeCells and
 * WriteHyperlink edit the in-memory sheet documents; text cells go through the shared string table
 * held in both XdShared and SdSharedStrings, and each cell style is the s attribute of a Styles
 * cell whose text equals the style name. Part file names are resolved through the content types
 * and the relationship parts, and WriteData saves everything back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace cz.belletix.OpenXML.LibXLSX
{
    public class XLSX : OpenXML
    {
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown name; "Styles" is
        /// never found, because the constructor removes it.
        /// </summary>
        public XmlDocument GetSheet(string sheetName)
        {
            return DicSheets[sheetName];
        }
        /// <summary>
        /// Dictionary.Add throws ArgumentException for a name already present. WriteData saves the
        /// document under the name that GetSpreadSheetFN returns, and that call adds workbook,
        /// relationship and content type entries for a name the workbook lacks.
        /// </summary>
        public void AddSheet(string sheetName, XmlDocument doc)
        {
            DicSheets.Add(sheetName, doc);
        }
        /// <summary>
        /// Loads a sheet's relationships part once and caches it in WorksheetsRels. WriteData
        /// writes every cached part back, so changes made to the returned document are saved.
        /// </summary>
        public XmlDocument GetSheetRels(string sheetName)
        {
            XmlDocument XdWorkSheetRels;
            if (!WorksheetsRels.TryGetValue(sheetName, out XdWorkSheetRels))
            {
                // The name is a backslash path such as "\xl\worksheets\_rels\sheet1.xml.rels" (see
                // GetWorkSheetRelsFN).
                string WorkSheetRelsFN = GetWorkSheetRelsFN(sheetName);
                if (File.Exists(GetFullFilename(WorkSheetRelsFN)))
                {
                    XdWorkSheetRels = XmlFile(WorkSheetRelsFN);
                }
                else
                {
                    XdWorkSheetRels = new XmlDocument();
                    XmlDeclaration xdec = XdWorkSheetRels.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                    XdWorkSheetRels.InsertBefore(xdec, XdWorkSheetRels.DocumentElement);
                    XdWorkSheetRels.AppendChild(XdWorkSheetRels.CreateElement("Relationships", NS_REL2));
                    // An empty relationships part is written at once, so a later lookup finds the
                    // file even before WriteData runs; its _rels folder is made when missing.
                    Directory.CreateDirectory(Path.GetDirectoryName(GetFullFilename(WorkSheetRelsFN)));
                    XdWorkSheetRels.Save(GetFullFilename(WorkSheetRelsFN));
                }
                // Both the loaded and the new document are cached, so a later call for the same
                // sheet skips the file check.
                WorksheetsRels.Add(sheetName, XdWorkSheetRels);
            }
            return XdWorkSheetRels;
        }

        /// <summary>
        /// Bound to the prefix "main" in GetOpenXmlNs; every sheet, workbook and shared string
        /// query here uses that prefix.
        /// </summary>
        public const string NS_MAIN = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        protected XmlDocument XdShared, XdStyles, Workbook, WorkBookRels;
        /// <summary>
        /// Maps each shared text to its si index, kept as a string so it can go straight into a
        /// cell's v element.
        /// </summary>
        protected Dictionary<string, string> SdSharedStrings = new Dictionary<string, string>();
        // The number of si elements; SdSharedStrings holds fewer entries when texts repeat.
        protected int SharedStringsCount;
        /// <summary>
        /// Keyed by the name attribute of the workbook's sheet elements.
        /// </summary>
        protected Dictionary<string, XmlDocument> DicSheets = new Dictionary<string, XmlDocument>(3);
        protected Dictionary<string, XmlDocument> WorksheetsRels = new Dictionary<string, XmlDocument>(3);
        /// <summary>
        /// Also stores null for unknown names, so each name is searched in the Styles sheet only
        /// once.
        /// </summary>
        protected Dictionary<string, XmlNode> StyleCache = new Dictionary<string, XmlNode>();
        /// <summary>
        /// The order matters: shared strings must be indexed before FindStyle is used, and the
        /// workbook must be loaded before GetSpreadSheetFN can resolve sheet files. A template
        /// without a "Styles" sheet throws.
        /// </summary>
        public XLSX(string TemporaryDir, string TemplateDir, string TemplateName)
          : base(TemporaryDir, TemplateDir, TemplateName)
        {
            XdShared = XmlFile(GetSharedStringFN());
            XmlNodeList strs = XmlDocSelectNodes(XdShared, "/main:sst/main:si");
            SharedStringsCount = strs.Count;
            for (int i = 0; i < strs.Count; i++)
            {
                // Picks the si element's first child named t. An si without one, such as rich text
                // split into runs, is keyed by the text of the whole element. When a text occurs
                // twice, the later index overwrites the earlier.
                XmlElement el = strs[i]["t"];
                if (el != null)
                {
                    SdSharedStrings[el.InnerText] = i.ToString();
                }
                else
                {
                    SdSharedStrings[strs[i].InnerText] = i.ToString();
                }
            }
            Workbook = XmlFile(GetWorkBookFN());
            WorkBookRels = XmlFile(GetWorkBookRelsFN());
            XmlNodeList sheets = XmlDocSelectNodes(Workbook, "/main:workbook/main:sheets/main:sheet");
            foreach (XmlNode nod in sheets)
            {
                string sheetname = nod.Attributes["name"].Value;
                DicSheets[sheetname] = XmlFile(GetSpreadSheetFN(sheetname));
            }
            if (!DicSheets.ContainsKey("Styles") || DicSheets["Styles"] == null)
                throw new Exception("Nenalezen list Styles");

            // XdStyles keeps the document in memory, while DeleteSheet removes its file, content
            // type override, relationship and workbook entry, so the Styles sheet never reaches
            // the output.
            XdStyles = DicSheets["Styles"];
            DeleteSheet("Styles");
        }
        private string GetSharedStringFN()
        {
            return XmlDocSelectString(RootContentTypes, "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\"]/@PartName");
        }
        private string GetWorkBookFN()
        {
            return XmlDocSelectString(RootContentTypes, "/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"]/@PartName");
        }
        private string GetWorkSheetFN(string sheetName)
        {
            // Picks the worksheet override whose PartName contains the given text.
            // GetWorkSheetRelsFN passes a part path here, not a sheet name.
            return XmlDocSelectString(RootContentTypes, string.Format("/ct:Types/ct:Override[@ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\" and contains(@PartName, \"{0}\")]/@PartName", sheetName));
        }
        private string GetWorkBookRelsFN()
        {
            return GetRelationFN(GetWorkBookFN());
        }
        private string GetWorkSheetRelsFN(string sheetName)
        {
            // GetSpreadSheetFN returns for example "xl//worksheets/sheet1.xml". After the Replace,
            // "xl/worksheets/sheet1.xml" matches the override "/xl/worksheets/sheet1.xml" as a
            // substring, and GetRelationFN plus the second Replace give
            // "\xl\worksheets\_rels\sheet1.xml.rels".
            string ssname = GetSpreadSheetFN(sheetName).Replace("xl//", "xl/");
            return GetRelationFN(GetWorkSheetFN(ssname)).Replace("/", "\\");
        }
        /// <summary>
        /// The order of steps matters: the file name and the r:id are both read from the workbook's
        /// sheet element, so that element is removed last.
        /// </summary>
        public void DeleteSheet(string sheetName)
        {
            DicSheets.Remove(sheetName);
            string ssfn = GetSpreadSheetFN(sheetName);
            DeleteSingleFile(ssfn);
            // The override PartName has the form "/xl/worksheets/sheet1.xml", so the doubled slash
            // is collapsed and a leading slash is added.
            XmlDocDeleteSingleNode(RootContentTypes, string.Format("/ct:Types/ct:Override[@PartName=\"/{0}\"]", ssfn.Replace("xl//", "xl/")));
            // Any exception from deleting the sheet's relationships part is ignored, and the
            // removal carries on.
            try
            {
                DeleteSingleFile(GetRelationFN(ssfn));
            }
            catch
            { }
            string rid = XmlDocSelectString(Workbook, string.Format("/main:workbook/main:sheets/main:sheet[@name=\"{0}\"]/@r:id", sheetName));
            XmlDocDeleteSingleNode(WorkBookRels, string.Format("/rr:Relationships/rr:Relationship[@Id=\"{0}\"]", rid));
            XmlDocDeleteSingleNode(Workbook, string.Format("/main:workbook/main:sheets/main:sheet[@name=\"{0}\"]", sheetName));
        }
        /// <summary>
        /// Returns "xl//" joined to the workbook relationship Target. For a name not in the
        /// workbook it first registers a new sheet: with existing sheetIds 1, 2 and 4 the new one
        /// gets sheetId 5, r:id "xrId5" and Target "worksheets/sheet5.xml", and the method returns
        /// "xl//worksheets/sheet5.xml". int.Parse throws if any sheetId is not numeric.
        /// </summary>
        private string GetSpreadSheetFN(string SheetName)
        {
            XmlNode sheet = XmlDocSelectSingleNode(Workbook, string.Format("/main:workbook/main:sheets/main:sheet[@name=\"{0}\"]", SheetName));
            if (sheet == null)
            {
                sheet = Workbook.CreateElement("sheet", NS_MAIN);
                XmlAttribute attr = Workbook.CreateAttribute("name");
                attr.Value = SheetName;
                sheet.Attributes.Append(attr);
                XmlAttribute sheetId = Workbook.CreateAttribute("sheetId");
                XmlNodeList nods = XmlDocSelectNodes(Workbook, "/main:workbook/main:sheets/main:sheet");
                int max = 0;
                foreach (XmlNode nod in nods)
                {
                    max = Math.Max(int.Parse(nod.Attributes["sheetId"].Value), max);
                }
                max++;
                sheetId.Value = max.ToString();
                sheet.Attributes.Append(sheetId);
                XmlAttribute id = Workbook.CreateAttribute("r:id", NS_REL1);
                id.Value = "xrId" + max;
                sheet.Attributes.Append(id);
                XmlNode sheets = XmlDocSelectSingleNode(Workbook, "/main:workbook/main:sheets");
                sheets.AppendChild(sheet);
                XmlNode relationship = WorkBookRels.CreateElement("Relationship", NS_REL2);
                XmlAttribute rId = WorkBookRels.CreateAttribute("Id");
                rId.Value = id.Value;
                relationship.Attributes.Append(rId);
                XmlAttribute type = WorkBookRels.CreateAttribute("Type");
                type.Value = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";
                relationship.Attributes.Append(type);
                XmlAttribute target = WorkBookRels.CreateAttribute("Target");
                target.Value = "worksheets/sheet" + max + ".xml";
                relationship.Attributes.Append(target);
                XmlNode wbrels = WorkBookRels.DocumentElement;
                wbrels.AppendChild(relationship);
                // The new part is registered in the content types, which WriteData saves.
                XmlNode part = RootContentTypes.CreateElement("Override", NS_CT);
                AddAttribute(RootContentTypes, part, "PartName", "/xl/" + target.Value);
                AddAttribute(RootContentTypes, part, "ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml");
                RootContentTypes.DocumentElement.AppendChild(part);
            }
            string idSheet = sheet.Attributes["r:id"].Value;
            return "xl//" + XmlDocSelectString(WorkBookRels, string.Format("/rr:Relationships/rr:Relationship[@Id=\"{0}\"]/@Target", idSheet));
        }
        /// <summary>
        /// Inserts "_rels\" after the last slash and appends ".rels". For example,
        /// "xl//worksheets/sheet1.xml" becomes "xl//worksheets/_rels\sheet1.xml.rels".
        /// </summary>
        private string GetRelationFN(string FN)
        {
            int pos = FN.LastIndexOf('/');
            pos = pos > 0 ? pos : 0;
            return FN.Insert(pos + 1, "_rels\\") + ".rels";
        }
        private XmlNode FindStyle(string StyleName)
        {
            if (!StyleCache.ContainsKey(StyleName))
            {
                // A style is the first cell in the Styles sheet whose shared string text equals
                // the style name; a name that is no shared string is no style.
                StyleCache[StyleName] = !SdSharedStrings.ContainsKey(StyleName) ? null : XmlDocSelectSingleNode(XdStyles, "/main:worksheet/main:sheetData//main:c[@t=\"s\"][main:v=\"" + SdSharedStrings[StyleName] + "\"]");
            }
            return StyleCache[StyleName];

        }
        /// <summary>
        /// The column must have at most three characters, all uppercase A to Z: "AB" passes, while
        /// "ab" and "A1" throw. An empty column passes these checks.
        /// </summary>
        private void CheckParams(string styleName, string sheetName, string column)
        {
            if (!IsStyle(styleName))
                throw new Exception("Nezámý styl " + styleName);
            if (!IsSheet(sheetName))
                throw new Exception("Nezámý list " + sheetName);
            if (column != column.ToUpper() || column.Length > 3)
                throw new Exception("Nezámý sloupec " + column);
            foreach (char c in column.ToCharArray())
            {
                if (c < 'A' || c > 'Z')
                    throw new Exception("Nezámý sloupec " + column);
            }
        }
        public bool IsStyle(string styleName)
        {
            return FindStyle(styleName) != null;
        }
        /// <summary>
        /// Exact, case-sensitive match against the loaded sheet names.
        /// </summary>
        public bool IsSheet(string sheetName)
        {
            foreach (string sn in DicSheets.Keys)
            {
                if (sn == sheetName) return true;
            }
            return false;
        }
        /// <summary>
        /// Builds a cell element but doesn't insert it; WriteCell places it in its row. Dates
        /// become OLE Automation day numbers, so 1899-12-31 at noon is written as 1.5. All numbers
        /// use the invariant culture, so the decimal separator is always a dot. Strings are stored
        /// as shared strings, and DBNull as an empty shared string. Any other type throws; a null
        /// value fails at value.GetType().
        /// </summary>
        public XmlNode CreateCell(string sheetName, string column, int row, object value, string styleName)
        {
            string strval, attrval;
            if (value is DateTime)
            {
                strval = ((DateTime)value).ToOADate().ToString(CultureInfo.InvariantCulture.NumberFormat);
                attrval = "n";
            }
            else if (value is Double)
            {
                strval = ((Double)value).ToString(CultureInfo.InvariantCulture.NumberFormat);
                attrval = "n";
            }
            else if (value is int)
            {
                strval = ((int)value).ToString(CultureInfo.InvariantCulture.NumberFormat);
                attrval = "n";
            }
            else if (value is Decimal)
            {
                strval = ((Decimal)value).ToString(CultureInfo.InvariantCulture.NumberFormat);
                attrval = "n";
            }
            else if (value is string)
            {
                // A string whose trimmed text starts with "=" becomes a formula. For example, "
                // =SUM(A1:A3)" is written as the f element "SUM(A1:A3)", with t="str".
                if (value.ToString().Trim().StartsWith("="))
                {
                    strval = value.ToString();
                    attrval = "str";
                }
                else
                {
                    strval = value.ToString();
                    attrval = "s";
                }
            }
            else if (value is DBNull)
            {
                strval = "";
                attrval = "s";
            }
            else
            {
                throw new Exception("Neznamy typ dat " + value.GetType().ToString());
            }

            // No check of the sheet or style name is made here. An unknown style makes FindStyle
            // return null and the next access fails, so WriteCell calls CheckParams first.
            XmlDocument XdSpreadSheet = DicSheets[sheetName];

            XmlNode cellNode = XdSpreadSheet.CreateElement("c", NS_MAIN);
            cellNode.Attributes.Append(XdSpreadSheet.CreateAttribute("r"));
            cellNode.Attributes.Append(XdSpreadSheet.CreateAttribute("t"));
            cellNode.Attributes["r"].Value = column + row;
            // The new cell takes the format index of the style cell. If that cell has no s, the
            // new cell gets no s either and uses the default format.
            XmlAttribute styleAttr = FindStyle(styleName).Attributes["s"];
            if (styleAttr != null && !string.IsNullOrEmpty(styleAttr.Value))
            {
                cellNode.Attributes.Append(XdSpreadSheet.CreateAttribute("s"));
                cellNode.Attributes["s"].Value = styleAttr.Value;
            }
            cellNode.Attributes["t"].Value = attrval;

            switch (attrval)
            {
                case "b":
                case "n":
                    {
                        XmlNode valEl = XdSpreadSheet.CreateElement("v", NS_MAIN);
                        valEl.InnerText = strval;
                        cellNode.AppendChild(valEl);
                    }
                    break;
                case "s":
                    {
                        // A text met for the first time is appended to the sst element and
                        // indexed. Repeated texts reuse their existing index, so the shared table
                        // doesn't grow for them.
                        if (!SdSharedStrings.ContainsKey(strval))
                        {
                            XmlNode ssiEl = XdShared.CreateElement("si", NS_MAIN);
                            XmlNode tEl = XdShared.CreateElement("t", NS_MAIN);
                            tEl.InnerText = strval;
                            ssiEl.AppendChild(tEl);
                            XmlDocSelectSingleNode(XdShared, "/main:sst").AppendChild(ssiEl);
                            // The new index is the position of the appended si element.
                            SdSharedStrings[strval] = (SharedStringsCount++).ToString();
                        }
                        XmlNode valEl = XdSpreadSheet.CreateElement("v", NS_MAIN);
                        valEl.InnerText = SdSharedStrings[strval];
                        cellNode.AppendChild(valEl);
                    }
                    break;
                case "str":
                    {
                        XmlNode valEl = XdSpreadSheet.CreateElement("f", NS_MAIN);
                        valEl.InnerText = strval.Trim().Substring(1);
                        cellNode.AppendChild(valEl);
                    }
                    break;
                case "inlineStr":
                    {
                        XmlNode isEl = XdSpreadSheet.CreateElement("is", NS_MAIN);
                        XmlNode tEl = XdSpreadSheet.CreateElement("t", NS_MAIN);
                        isEl.AppendChild(tEl);
                        cellNode.AppendChild(isEl);
                    }
                    break;
            }
            return cellNode;
        }

        /// <summary>
        /// Each call adds one mergeCell with the ref "from:to", for example "A1:C1", and raises the
        /// count attribute by one, so "2" becomes "3".
        /// </summary>
        public void MergeCells(string sheetName, string fromCell, string toCell)
        {
            if (!IsSheet(sheetName))
            {
                throw new Exception("Neexistuje list " + sheetName);
            }
            XmlDocument XdSpreadSheet = DicSheets[sheetName];
            XmlNode mergeCells = XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:mergeCells");
            XmlAttribute count;
            if (mergeCells == null)
            {
                mergeCells = XdSpreadSheet.CreateElement("mergeCells", NS_MAIN);
                count = XdSpreadSheet.CreateAttribute("count");
                count.Value = "0";
                mergeCells.Attributes.Append(count);
                // mergeCells follows sheetData, before the page settings that end the sheet.
                XdSpreadSheet.DocumentElement.InsertAfter(mergeCells, XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:sheetData"));
            }
            else
            {
                count = mergeCells.Attributes["count"];
            }
            count.Value = (int.Parse(count.Value) + 1) + "";
            XmlNode mergeCell = XdSpreadSheet.CreateElement("mergeCell", NS_MAIN);
            XmlAttribute attrRef = XdSpreadSheet.CreateAttribute("ref");
            attrRef.Value = fromCell + ":" + toCell;
            mergeCell.Attributes.Append(attrRef);
            mergeCells.AppendChild(mergeCell);
        }

        /// <summary>
        /// Finds row r, or creates it before the first row with a higher number so rows stay in
        /// ascending order. In an existing row it removes any cell with the same reference, then
        /// inserts the new cell before the first cell of a later column. For example, with cells A5
        /// and C5, writing B5 finds CompareColumns("C", "B") = 1 and inserts before C5.
        /// </summary>
        public void WriteCell(string sheetName, string column, int row, object value, string styleName)
        {
            CheckParams(styleName, sheetName, column);
            XmlDocument XdSpreadSheet = DicSheets[sheetName];
            XmlNode rowNode =
              XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:sheetData/main:row[@r=" + row + "]");
            bool rowExist = rowNode != null;
            if (!rowExist)
            {
                rowNode = XdSpreadSheet.CreateElement("row", NS_MAIN);
                rowNode.Attributes.Append(XdSpreadSheet.CreateAttribute("r"));
                rowNode.Attributes["r"].Value = row.ToString();
                XmlNode nextrow =
                  XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:sheetData/main:row[@r>" + row + "][1]");
                XmlNode tabledata =
                  XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:sheetData");
                if (nextrow == null)
                {
                    tabledata.AppendChild(rowNode);
                }
                else
                {
                    tabledata.InsertBefore(rowNode, nextrow);
                }
            }
            if (rowExist)
            {
                // Removes the old cell at this reference, so rewriting a cell replaces its value
                // rather than adding a second cell.
                XmlDocDeleteSingleNode(XdSpreadSheet, string.Format("/main:worksheet/main:sheetData/main:row[@r=\"{0}\"]/main:c[@r=\"{1}{0}\"]", row, column));
            }
            XmlNode cellNode = CreateCell(sheetName, column, row, value, styleName);
            // The row's cells after the removal, in document order; the insertion relies on them
            // being sorted by column.
            XmlNodeList nextCells = XmlDocSelectNodes(XdSpreadSheet, "/main:worksheet/main:sheetData/main:row[@r=\"" + row + "\"]/main:c");
            bool appended = false;
            foreach (XmlNode nextCell in nextCells)
            {
                // Removing the row digits leaves the column letters, since letters never contain
                // digits: "C5" gives "C".
                if (CompareColumns(nextCell.Attributes["r"].Value.Replace(row.ToString(), ""), column) > 0)
                {
                    rowNode.InsertBefore(cellNode, nextCell);
                    appended = true;
                    break;
                }
            }
            if (!appended)
            {
                rowNode.AppendChild(cellNode);
            }
        }
        /// <summary>
        /// The hyperlinks element goes after mergeCells, or after sheetData when there is no
        /// mergeCells. Because MergeCells always inserts right after sheetData, the order
        /// sheetData, mergeCells, hyperlinks holds whichever element is created first.
        /// </summary>
        public void WriteHyperlink(string sheetName, string column, int row, string display, string location)
        {
            if (!IsSheet(sheetName))
            {
                throw new Exception("Neexistuje list " + sheetName);
            }
            XmlDocument XdSpreadSheet = DicSheets[sheetName];
            XmlNode links = XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:hyperlinks");
            if (links == null)
            {
                links = XdSpreadSheet.CreateElement("hyperlinks", NS_MAIN);
                XmlNode prev = XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:mergeCells");
                if (prev == null)
                {
                    prev = XmlDocSelectSingleNode(XdSpreadSheet, "/main:worksheet/main:sheetData");
                }
                XdSpreadSheet.DocumentElement.InsertAfter(links, prev);
            }
            XmlNode link = links.AppendChild(XdSpreadSheet.CreateElement("hyperlink", NS_MAIN));

            AddAttribute(XdSpreadSheet, link, "ref", column + row);


            var IsUrl = Regex.IsMatch(location, @"^(f|ht)tps?\:\/\/", RegexOptions.IgnoreCase);
            if (IsUrl)
            {

                var relId = AddHyperlinkRelation(sheetName, location);

                AddAttribute(XdSpreadSheet, link, "id", relId, NS_REL1);

            }
            else
            {

                AddAttribute(XdSpreadSheet, link, "display", display);
                AddAttribute(XdSpreadSheet, link, "location", location);
            }


        }
        /// <summary>
        /// Ids are read as "rId" followed by a number, and int.Parse throws on any other form. If
        /// the printerSettings relationship holds the highest id, it moves up by one, pageSetup
        /// follows it, and the hyperlink takes the freed id. For example, with rId1 and
        /// printerSettings at rId2, the printer settings become rId3 and the link gets rId2.
        /// Otherwise the link gets the highest id plus one, or rId1 for an empty part.
        /// </summary>
        string AddHyperlinkRelation(string sheetName, string urlTarget)
        {
            string relName = string.Empty;
            XmlDocument rel = GetSheetRels(sheetName);
            if (rel != null)
            {
                XmlNodeList rels = XmlDocSelectNodes(rel, "/rr:Relationships/rr:Relationship");
                int max = 0;
                int actmax;
                int idx = 0;
                XmlNode printerSettings = null;
                foreach (XmlNode r in rels)
                {
                    actmax = int.Parse(r.Attributes["Id"].Value.Substring(3));
                    max = Math.Max(actmax, max);
                    if (r.Attributes["Type"].Value == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings")
                    {
                        idx = actmax;
                        printerSettings = r;
                    }
                }
                if ((printerSettings != null) && (idx == max))
                {
                    idx++;
                    string id1 = "rId" + idx.ToString();
                    printerSettings.Attributes["Id"].Value = id1;
                    XmlDocument sheet = DicSheets[sheetName];
                    XmlNode pageSetup = XmlDocSelectSingleNode(sheet, "/main:worksheet/main:pageSetup");
                    if (pageSetup != null)
                    {
                        pageSetup.Attributes["r:id"].Value = id1;
                    }
                    relName = "rId" + max.ToString();

                }
                else
                {
                    relName = "rId" + (++max);
                }
                XmlNode relationship = rel.CreateElement("Relationship", NS_REL2);

                AddAttribute(rel, relationship, "Target", urlTarget);
                AddAttribute(rel, relationship, "Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink");
                AddAttribute(rel, relationship, "Id", relName);
                AddAttribute(rel, relationship, "TargetMode", "External");

                rel.DocumentElement.AppendChild(relationship);
            }


            return relName;
        }

        /// <summary>
        /// Appends the attribute to the node; XmlAttributeCollection.Append replaces an existing
        /// attribute of the same name. A namespace is used only when namespaceURI is non-empty.
        /// </summary>
        private void AddAttribute(XmlDocument document, XmlNode ownerNode, string attributeName, string attributeValue, string namespaceURI = null)
        {
            XmlAttribute attr = string.IsNullOrEmpty(namespaceURI)
                ? document.CreateAttribute(attributeName) : document.CreateAttribute(attributeName, namespaceURI);

            attr.Value = attributeValue;
            ownerNode.Attributes.Append(attr);
        }

        /// <summary>
        /// A positive result means col1 comes after col2. For example, "AA" against "Z" gives 27 -
        /// 26 = 1.
        /// </summary>
        public static int CompareColumns(string col1, string col2)
        {
            return ColumnToInt(col1) - ColumnToInt(col2);
        }

        /// <summary>
        /// These four prefixes are the ones used by every XPath query in this class.
        /// </summary>
        protected override XmlNamespaceManager GetOpenXmlNs(XmlNameTable nt)
        {
            XmlNamespaceManager result = new XmlNamespaceManager(nt);
            result.AddNamespace("ct", NS_CT);
            result.AddNamespace("main", NS_MAIN);
            result.AddNamespace("r", NS_REL1);
            result.AddNamespace("rr", NS_REL2);
            return result;
        }
        /// <summary>
        /// Sheets are written before the workbook, its relationships and the content types, because
        /// GetSpreadSheetFN may add entries to those three documents for a sheet added with
        /// AddSheet.
        /// </summary>
        protected override void WriteData()
        {
            XmlDocWriteToFile(XdShared, GetSharedStringFN());
            foreach (string name in DicSheets.Keys)
            {
                if (name == "Styles")
                    continue;
                XmlDocWriteToFile(DicSheets[name], GetSpreadSheetFN(name));
            }
            foreach (string name in WorksheetsRels.Keys)
            {
                XmlDocWriteToFile(WorksheetsRels[name], GetWorkSheetRelsFN(name));
            }
            XmlDocWriteToFile(Workbook, GetWorkBookFN());
            XmlDocWriteToFile(WorkBookRels, GetWorkBookRelsFN());
            XmlDocWriteToFile(RootContentTypes, "[Content_Types].xml");
        }

        /// <summary>
        /// Each of a, b and c is one letter, and a zero turns into a space that Trim drops. For
        /// example, 5 gives value 4, then a = 0, b = 0 and c = 5, so the result is "E". For 703, a
        /// = 1, b = 1 and c = 1, giving "AAA".
        /// </summary>
        public static string IntToColumn(int value)
        {
            // Numbers are 1-based, for example 1 gives "A", 26 gives "Z", 28 gives "AB" and 702
            // gives "ZZ".
            value--;
            int a = (value / 26 - 1) / 26;
            int b = (value / 26 - 1) % 26 + 1;
            int c = (value % 26) + 1;
            return (((char)(a > 0 ? a + 64 : ' ')).ToString() +
              ((char)(b > 0 ? b + 64 : ' ')).ToString() +
              ((char)(c + 64)).ToString()).Trim();
        }

        /// <summary>
        /// Reads the letters as base-26 digits with A = 1, after uppercasing. For example, "AB" is
        /// 1 × 26 + 2 = 28, and an empty string gives 0.
        /// </summary>
        public static int ColumnToInt(string value)
        {
            int val = 0;
            value = value.ToUpper();
            for (int i = 0; i < value.Length; i++)
            {
                int mul = (int)Math.Pow(26, value.Length - i - 1);
                val += (value[i] - 64) * mul;
            }
            return val;
        }

    }
}
