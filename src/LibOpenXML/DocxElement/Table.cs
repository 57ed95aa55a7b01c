/*
 * Builds a WordprocessingML table element, w:tbl, from an in-memory model of rows and cells. Table
 * holds the table-wide settings: width, border, column count and per-column percentages. It keeps
 * its rows in insertion order. Data fields, text fields, the document item id and keep-together
 * are pushed down to every row. They go down both when one of these properties changes and when
 * AddRow adds a row, so setters and AddRow can be called in either order. CheckFormatAndContent is
 * a separate call, and CreateWordTableNode does not run it before it writes the tblPr, tblGrid and
 * row elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement {
  [Serializable]
  public class Table : WordElementBase {
    /// <summary>
    /// These constants are element local names and attribute names or values from the
    /// WordprocessingML main namespace. TableCell reuses the side names, the width attributes and
    /// the Auto, Single, None, Percent and DTX values, so renaming one changes cell output too.
    /// </summary>
    public const string Auto = "auto";
    public const string BorderBottomNode = "bottom";
    public const string BorderInsideHorizontalNode = "insideH";
    public const string BorderInsideVerticalNode = "insideV";
    public const string BorderLeftNode = "left";
    public const string BorderRightNode = "right";
    public const string BordersNode = "tblBorders";
    public const string BorderTopNode = "top";
    public const string ColorAttribute = "color";
    public const string DTX = "dxa";
    public const string GridColumnNode = "gridCol";
    public const string GridNode = "tblGrid";
    public const string None = "none";
    public const string Percent = "pct";
    public const string Single = "single";
    public const string SizeAttribute = "sz";
    public const string SpaceAttribute = "space";
    public const string TableNode = "tbl";
    public const string TablePropertyNode = "tblPr";
    public const string TableWidthNode = "tblW";
    public const string ValueAttribute = "val";
    public const string WidthTypeAttribute = "type";
    public const string WidthValueAttribute = "w";
    private bool bKeepTogether;
    private int intBorder;
    private int intColumnCount;
    /// <summary>
    /// Holds one entry per grid column. TableRow.GetCellWidthInPercent indexes it by cumulative
    /// column position, so it needs at least ColumnCount entries for cell output to succeed.
    /// </summary>
    private List<int> intColumnWidthsInPercent;
    /// <summary>
    /// Starts at int.MinValue. Changes are forwarded to every row, and rows forward them to their
    /// cells' paragraphs.
    /// </summary>
    private int intDocumentItemId;
    /// <summary>
    /// The same list objects are handed to every row and not copied here, so items added to a list
    /// later are seen through every row that holds it.
    /// </summary>
    private List<DataFieldText> oDataFields;
    private List<TextField> oTextFields;
    private int intRowCount;
    private List<TableRow> oRows;
    private int intSpaceAfter;
    private int intSpaceBefore;
    private int intWidth;

    /// <summary>
    /// A new table starts with no rows, an empty column-width list and no field lists. Its width is
    /// 100, which CreateWordTableNode passes to GetPercentValue for tblW.
    /// </summary>
    public Table() {
      bKeepTogether = false;
      Border = 0;
      ColumnCount = 0;
      // The setter is private, so this list instance never changes and callers fill it through the
      // getter.
      ColumnWidthsInPercent = new List<int>();
      intDocumentItemId = int.MinValue;
      oDataFields = null;
      oTextFields = null;
      RowCount = 0;
      Rows = new List<TableRow>();
      SpaceAfter = 0;
      SpaceBefore = 0;
      Width = 100;
    }

    public int Border {
      get => intBorder;
      set => intBorder = value;
    }

    public int ColumnCount {
      get => intColumnCount;
      set => intColumnCount = value;
    }

    public List<int> ColumnWidthsInPercent {
      get => intColumnWidthsInPercent;
      private set => intColumnWidthsInPercent = value;
    }

    /// <summary>
    /// Rows are updated only when a different list reference is assigned. Assigning the same list
    /// again does nothing, which is harmless because the rows already hold that object.
    /// </summary>
    public List<DataFieldText> DataFields {
      get => oDataFields;
      set {
        if (oDataFields != value) {
          oDataFields = value;
          for (int i = 0; i < Rows.Count; i++) Rows[i].DataFields = oDataFields;
        }
      }
    }

    /// <summary>
    /// Follows the same rule, pushing the id to the rows only when the value changes. Each row then
    /// passes it on to its cells.
    /// </summary>
    public int DocumentItemId {
      get => intDocumentItemId;
      set {
        if (intDocumentItemId != value) {
          intDocumentItemId = value;
          for (int i = 0; i < Rows.Count; i++) Rows[i].DocumentItemId = intDocumentItemId;
        }
      }
    }

    /// <summary>
    /// Maps to each row's ContactWithNext, which in turn sets KeepNext on every cell's content
    /// paragraph.
    /// </summary>
    public bool KeepTogether {
      get => bKeepTogether;
      set {
        if (bKeepTogether != value) {
          bKeepTogether = value;
          for (int i = 0; i < Rows.Count; i++) Rows[i].ContactWithNext = bKeepTogether;
        }
      }
    }

    public int RowCount {
      get => intRowCount;
      set => intRowCount = value;
    }

    public int SpaceAfter {
      get => intSpaceAfter;
      set => intSpaceAfter = value;
    }

    public int SpaceBefore {
      get => intSpaceBefore;
      set => intSpaceBefore = value;
    }

    public List<TextField> TextFields {
      get => oTextFields;
      set {
        if (oTextFields != value) {
          oTextFields = value;
          for (int i = 0; i < Rows.Count; i++) Rows[i].TextFields = oTextFields;
        }
      }
    }

    public int Width {
      get => intWidth;
      set => intWidth = value;
    }

    internal List<TableRow> Rows {
      get => oRows;
      private set => oRows = value;
    }

    /// <summary>
    /// Stamps the table's current settings onto the row before storing it. Setting ParentTable also
    /// updates any cells already in the row, so cells added before the row joined the table still
    /// get a parent. The row's CheckFormatAndContent and GetCellWidthInPercent need that parent.
    /// </summary>
    public void AddRow(TableRow ActualRow) {
      ActualRow.ParentTable = this;
      ActualRow.DataFields = oDataFields;
      ActualRow.TextFields = oTextFields;
      ActualRow.ContactWithNext = bKeepTogether;
      ActualRow.DocumentItemId = intDocumentItemId;
      Rows.Add(ActualRow);
    }

    /// <summary>
    /// First requires ColumnCount to equal the number of width entries. It then asks each row in
    /// turn and stops at the first row that fails. For example, ColumnCount 3 with widths 50, 25
    /// and 25 passes the first test, and a row with spans 2 and 1 sums to 3 and passes too.
    /// </summary>
    public bool CheckFormatAndContent() {
      bool bCheckFormatAndContent = ColumnCount == ColumnWidthsInPercent.Count;
      int i = 0;
      while (bCheckFormatAndContent && i < Rows.Count) {
        if (!Rows[i].CheckFormatAndContent()) bCheckFormatAndContent = false;
        i++;
      }
      return bCheckFormatAndContent;
    }

    /// <summary>
    /// Every element and attribute is created in the WordprocessingML main namespace. Inside w:tbl
    /// the order is tblPr, then tblGrid, then the rows in insertion order.
    /// </summary>
    public XmlNode CreateWordTableNode(XmlDocument XMLDocumentObject) {
      XmlNode oTableNode = XMLDocumentObject.CreateElement(TableNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oTablePropertyNode = XMLDocumentObject.CreateElement(TablePropertyNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oTableWidthNode = XMLDocumentObject.CreateElement(TableWidthNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oBorderBottomNode = XMLDocumentObject.CreateElement(BorderBottomNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oBorderInsideHorizontalNode = XMLDocumentObject.CreateElement(BorderInsideHorizontalNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oBorderInsideVerticalNode = XMLDocumentObject.CreateElement(BorderInsideVerticalNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oBorderLeftNode = XMLDocumentObject.CreateElement(BorderLeftNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oBorderRightNode = XMLDocumentObject.CreateElement(BorderRightNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oBordersNode = XMLDocumentObject.CreateElement(BordersNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oBorderTopNode = XMLDocumentObject.CreateElement(BorderTopNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oGridNode = XMLDocumentObject.CreateElement(GridNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oGridColumnNode = null;
      // tblW gets type pct, and its w value comes from GetPercentValue applied to Width.
      oTableWidthNode.Attributes.Append(XMLDocumentObject.CreateAttribute(WidthTypeAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
      oTableWidthNode.Attributes.Append(XMLDocumentObject.CreateAttribute(WidthValueAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
      oTableWidthNode.Attributes[WidthTypeAttribute].Value = Percent;
      oTableWidthNode.Attributes[WidthValueAttribute].Value = GetPercentValue(Width);
      // All six sides receive identical settings taken from the single Border value.
      SetAttributesForTableBorderNode(ref oBorderBottomNode, XMLDocumentObject);
      SetAttributesForTableBorderNode(ref oBorderInsideHorizontalNode, XMLDocumentObject);
      SetAttributesForTableBorderNode(ref oBorderInsideVerticalNode, XMLDocumentObject);
      SetAttributesForTableBorderNode(ref oBorderLeftNode, XMLDocumentObject);
      SetAttributesForTableBorderNode(ref oBorderRightNode, XMLDocumentObject);
      SetAttributesForTableBorderNode(ref oBorderTopNode, XMLDocumentObject);
      // The children are appended in the order top, left, bottom, right, insideH, insideV, and
      // tblW goes before tblBorders inside tblPr. WordprocessingML reads these as schema sequences.
      oBordersNode.AppendChild(oBorderTopNode);
      oBordersNode.AppendChild(oBorderLeftNode);
      oBordersNode.AppendChild(oBorderBottomNode);
      oBordersNode.AppendChild(oBorderRightNode);
      oBordersNode.AppendChild(oBorderInsideHorizontalNode);
      oBordersNode.AppendChild(oBorderInsideVerticalNode);
      oTablePropertyNode.AppendChild(oTableWidthNode);
      oTablePropertyNode.AppendChild(oBordersNode);
      oTableNode.AppendChild(oTablePropertyNode);
      // Writes ColumnCount empty gridCol elements with no width attribute. The actual widths reach
      // the output only through each cell's tcW.
      for (int i = 0; i < ColumnCount; i++) {
        oGridColumnNode = XMLDocumentObject.CreateElement(GridColumnNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oGridNode.AppendChild(oGridColumnNode);
      }
      oTableNode.AppendChild(oGridNode);
      // Each row builds its own cells here. A cell whose span reaches past the end of
      // ColumnWidthsInPercent throws at this point.
      for (int i = 0; i < Rows.Count; i++) oTableNode.AppendChild(Rows[i].CreateWordTableRowNode(XMLDocumentObject));
      return oTableNode;
    }

    /// <summary>
    /// Passes Auto, then single when Border is positive or none otherwise, then Border itself and
    /// 0. For example, Border 4 yields single with 4, and Border 0 yields none with 0.
    /// </summary>
    private void SetAttributesForTableBorderNode(ref XmlNode oBorderNode, XmlDocument oXMLDocument) {
      SetAttributesForBorderNode(ref oBorderNode, oXMLDocument, Auto, Border > 0 ? Single : None, Border, 0);
    }
  }
}
