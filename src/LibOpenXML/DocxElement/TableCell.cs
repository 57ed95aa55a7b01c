/*
 * Models one table cell, w:tc, whose whole content is a single Paragraph created with the cell.
 * The cell stores span, per-side border widths, per-side padding, height and vertical alignment.
 * Data fields, text fields and the document item id are not stored on the cell; they are forwarded
 * to the paragraph. CreateWordTableCellNode writes a tcPr that always carries tcW and adds
 * gridSpan, tcBorders, tcMar and vAlign only when their values are set. It then appends the
 * paragraph. The cell must first be added to a row with TableRow.AddCell, because its width is
 * looked up through ParentRow, and the row reads Height to size itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement {
  [Serializable]
  public class TableCell : WordElementBase {
    /// <summary>
    /// These are the cell-level element names. Side names, width attributes and border values are
    /// taken from Table's constants.
    /// </summary>
    public const string BordersNode = "tcBorders";
    public const string CellNode = "tc";
    public const string CellPropertyNode = "tcPr";
    public const string ColSpanAttribute = "val";
    public const string GridSpanNode = "gridSpan";
    public const string PaddingCellNode = "tcMar";
    public const string VAlignNode = "vAlign";
    public const string WidthNode = "tcW";
    /// <summary>
    /// Created once in the constructor and exposed without a setter, so all cell text lives in this
    /// one paragraph.
    /// </summary>
    private Paragraph oContentParagraph;
    private Color oBackgroundColor;
    private int intBorderWidthBottom;
    private int intBorderWidthLeft;
    private int intBorderWidthRight;
    private int intBorderWidthTop;
    /// <summary>
    /// Counts the grid columns the cell covers and defaults to 1.
    /// </summary>
    private int intColSpan;
    private int intHeight;
    private int intPaddingBottom;
    private int intPaddingLeft;
    private int intPaddingRight;
    private int intPaddingTop;
    private VerticalAlignmentType oVerticalAlignment;
    /// <summary>
    /// Both parents stay null until TableRow.AddCell, or a row's ParentTable setter, fills them in.
    /// </summary>
    private TableRow oParentRow;
    private Table oParentTable;

    /// <summary>
    /// By default every border width and padding value is 0 and the alignment is None. With those
    /// defaults the cell emits only tcW and its paragraph.
    /// </summary>
    public TableCell() {
      BackgroundColor = Color.Empty;
      BorderWidthBottom = 0;
      BorderWidthLeft = 0;
      BorderWidthRight = 0;
      BorderWidthTop = 0;
      ColSpan = 1;
      Height = 0;
      PaddingBottom = 0;
      PaddingLeft = 0;
      PaddingRight = 0;
      PaddingTop = 0;
      oContentParagraph = new Paragraph();
      ParentRow = null;
      ParentTable = null;
      VerticalAlignment = VerticalAlignmentType.None;
    }

    public Color BackgroundColor {
      get => oBackgroundColor;
      set => oBackgroundColor = value;
    }

    public int BorderWidthBottom {
      get => intBorderWidthBottom;
      set => intBorderWidthBottom = value;
    }

    public int BorderWidthLeft {
      get => intBorderWidthLeft;
      set => intBorderWidthLeft = value;
    }

    public int BorderWidthRight {
      get => intBorderWidthRight;
      set => intBorderWidthRight = value;
    }

    public int BorderWidthTop {
      get => intBorderWidthTop;
      set => intBorderWidthTop = value;
    }

    /// <summary>
    /// Values of 1 or less emit no gridSpan. Across a row the spans must add up to the table's
    /// ColumnCount for TableRow.CheckFormatAndContent to pass.
    /// </summary>
    public int ColSpan {
      get => intColSpan;
      set => intColSpan = value;
    }

    public Paragraph ContentParagraph {
      get => oContentParagraph;
    }

    /// <summary>
    /// Reads and writes go straight through to the content paragraph, with no copy kept on the
    /// cell.
    /// </summary>
    public List<DataFieldText> DataFields {
      get => ContentParagraph.DataFields;
      set => ContentParagraph.DataFields = value;
    }

    /// <summary>
    /// Also stored only on the content paragraph. TableRow's setter and AddCell write it here.
    /// </summary>
    public int DocumentItemId {
      get => oContentParagraph.DocumentItemId;
      set => oContentParagraph.DocumentItemId = value;
    }

    /// <summary>
    /// A row whose cells are all 0 gets no trPr element.
    /// </summary>
    public int Height {
      get => intHeight;
      set => intHeight = value;
    }

    /// <summary>
    /// If any one side is positive, all four padding sides are written, including sides that are 0.
    /// </summary>
    public int PaddingBottom {
      get => intPaddingBottom;
      set => intPaddingBottom = value;
    }

    public int PaddingLeft {
      get => intPaddingLeft;
      set => intPaddingLeft = value;
    }

    public int PaddingRight {
      get => intPaddingRight;
      set => intPaddingRight = value;
    }

    public int PaddingTop {
      get => intPaddingTop;
      set => intPaddingTop = value;
    }

    public List<TextField> TextFields {
      get => ContentParagraph.TextFields;
      set => ContentParagraph.TextFields = value;
    }

    public VerticalAlignmentType VerticalAlignment {
      get => oVerticalAlignment;
      set => oVerticalAlignment = value;
    }

    /// <summary>
    /// CreateWordTableCellNode dereferences this value, so calling it on a cell that was never
    /// added to a row throws NullReferenceException.
    /// </summary>
    internal TableRow ParentRow {
      get => oParentRow;
      set => oParentRow = value;
    }

    internal Table ParentTable {
      get => oParentTable;
      set => oParentTable = value;
    }

    /// <summary>
    /// Always returns true. TableRow still calls it for each cell while summing spans.
    /// </summary>
    public bool CheckFormatAndContent() {
      return true;
    }

    /// <summary>
    /// Creates each optional node only when its setting is non-default, and appends them all
    /// afterwards, so a node that was never created stays null and is skipped.
    /// </summary>
    public XmlNode CreateWordTableCellNode(XmlDocument XMLDocumentObject) {
      XmlNode oCellNode = XMLDocumentObject.CreateElement(CellNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oGridSpanNode = null;
      XmlNode oTableCellBorderNodeBottom = null;
      XmlNode oTableCellBorderNodeLeft = null;
      XmlNode oTableCellBorderNodeRight = null;
      XmlNode oTableCellBorderNodes = null;
      XmlNode oTableCellBorderNodeTop = null;
      XmlNode oTableCellPaddingNode = null;
      XmlNode oTableCellPaddingNodeBottom = null;
      XmlNode oTableCellPaddingNodeLeft = null;
      XmlNode oTableCellPaddingNodeRight = null;
      XmlNode oTableCellPaddingNodeTop = null;
      XmlNode oVAlignNode = null;
      XmlNode oCellPropertyNode = XMLDocumentObject.CreateElement(CellPropertyNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oCellWidthNode = XMLDocumentObject.CreateElement(WidthNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      // gridSpan carries the span as a decimal string, so a span of 3 is written as "3".
      if (ColSpan > 1) {
        oGridSpanNode = XMLDocumentObject.CreateElement(GridSpanNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oGridSpanNode.Attributes.Append(XMLDocumentObject.CreateAttribute(ColSpanAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
        oGridSpanNode.Attributes[ColSpanAttribute].Value = ColSpan.ToString();
      }
      // One positive side is enough to write all four side elements. For example, with only
      // BorderWidthBottom at 8, bottom is single with 8 and the other sides are none with 0.
      if (BorderWidthBottom > 0 || BorderWidthLeft > 0 || BorderWidthRight > 0 || BorderWidthTop > 0) {
        oTableCellBorderNodeBottom = XMLDocumentObject.CreateElement(Table.BorderBottomNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellBorderNodeLeft = XMLDocumentObject.CreateElement(Table.BorderLeftNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellBorderNodeRight = XMLDocumentObject.CreateElement(Table.BorderRightNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellBorderNodes = XMLDocumentObject.CreateElement(BordersNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellBorderNodeTop = XMLDocumentObject.CreateElement(Table.BorderTopNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        SetAttributesForTableCellBorderNode(ref oTableCellBorderNodeBottom, XMLDocumentObject, BorderWidthBottom);
        SetAttributesForTableCellBorderNode(ref oTableCellBorderNodeLeft, XMLDocumentObject, BorderWidthLeft);
        SetAttributesForTableCellBorderNode(ref oTableCellBorderNodeRight, XMLDocumentObject, BorderWidthRight);
        SetAttributesForTableCellBorderNode(ref oTableCellBorderNodeTop, XMLDocumentObject, BorderWidthTop);
      }
      // Zero sides still get an element whose value comes from GetWordUnitValue(0).
      if (PaddingBottom > 0 || PaddingLeft > 0 || PaddingRight > 0 || PaddingTop > 0) {
        oTableCellPaddingNode = XMLDocumentObject.CreateElement(PaddingCellNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellPaddingNodeBottom = XMLDocumentObject.CreateElement(Table.BorderBottomNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellPaddingNodeLeft = XMLDocumentObject.CreateElement(Table.BorderLeftNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellPaddingNodeRight = XMLDocumentObject.CreateElement(Table.BorderRightNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oTableCellPaddingNodeTop = XMLDocumentObject.CreateElement(Table.BorderTopNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        SetAttributesForTableCellPaddingNode(ref oTableCellPaddingNodeBottom, XMLDocumentObject, PaddingBottom);
        SetAttributesForTableCellPaddingNode(ref oTableCellPaddingNodeLeft, XMLDocumentObject, PaddingLeft);
        SetAttributesForTableCellPaddingNode(ref oTableCellPaddingNodeRight, XMLDocumentObject, PaddingRight);
        SetAttributesForTableCellPaddingNode(ref oTableCellPaddingNodeTop, XMLDocumentObject, PaddingTop);
      }
      // The enum value is turned into the attribute text by GetWordVerticalAlignment. None emits
      // no vAlign at all.
      if (VerticalAlignment != VerticalAlignmentType.None) {
        oVAlignNode = XMLDocumentObject.CreateElement(VAlignNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oVAlignNode.Attributes.Append(XMLDocumentObject.CreateAttribute(Table.ValueAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
        oVAlignNode.Attributes[Table.ValueAttribute].Value = GetWordVerticalAlignment(VerticalAlignment);
      }
      // tcW is always written, with type pct, whatever the cell's other settings are.
      oCellWidthNode.Attributes.Append(XMLDocumentObject.CreateAttribute(Table.WidthTypeAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
      oCellWidthNode.Attributes.Append(XMLDocumentObject.CreateAttribute(Table.WidthValueAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
      oCellWidthNode.Attributes[Table.WidthTypeAttribute].Value = Table.Percent;
      // The width is the sum of the percentages stored for the grid columns the cell spans. A cell
      // missing from its parent row gets -1 passed to GetPercentValue.
      oCellWidthNode.Attributes[Table.WidthValueAttribute].Value = GetPercentValue(ParentRow.GetCellWidthInPercent(this));
      // tcPr children are appended in schema sequence: tcW, gridSpan, tcBorders, tcMar, vAlign.
      // Reordering them can make the file unreadable to Word.
      oCellPropertyNode.AppendChild(oCellWidthNode);
      if (oGridSpanNode != null) oCellPropertyNode.AppendChild(oGridSpanNode);
      // These nodes are all created together in the border branch, so this test holds exactly when
      // that branch ran.
      if (oTableCellBorderNodeBottom != null && oTableCellBorderNodeLeft != null && oTableCellBorderNodeRight != null && oTableCellBorderNodes != null && oTableCellBorderNodeTop != null) {
        // Sides are appended in the same top, left, bottom, right order that Table uses for
        // tblBorders.
        oTableCellBorderNodes.AppendChild(oTableCellBorderNodeTop);
        oTableCellBorderNodes.AppendChild(oTableCellBorderNodeLeft);
        oTableCellBorderNodes.AppendChild(oTableCellBorderNodeBottom);
        oTableCellBorderNodes.AppendChild(oTableCellBorderNodeRight);
        oCellPropertyNode.AppendChild(oTableCellBorderNodes);
      }
      // The padding nodes are likewise created together, so this is true only when some padding is
      // positive.
      if (oTableCellPaddingNodeBottom != null && oTableCellPaddingNode != null && oTableCellPaddingNodeLeft != null && oTableCellPaddingNodeRight != null && oTableCellPaddingNodeTop != null) {
        oTableCellPaddingNode.AppendChild(oTableCellPaddingNodeTop);
        oTableCellPaddingNode.AppendChild(oTableCellPaddingNodeLeft);
        oTableCellPaddingNode.AppendChild(oTableCellPaddingNodeBottom);
        oTableCellPaddingNode.AppendChild(oTableCellPaddingNodeRight);
        oCellPropertyNode.AppendChild(oTableCellPaddingNode);
      }
      if (oVAlignNode != null) oCellPropertyNode.AppendChild(oVAlignNode);
      oCellNode.AppendChild(oCellPropertyNode);
      // The paragraph follows tcPr, which must be the first child of w:tc.
      oCellNode.AppendChild(oContentParagraph.CreateWordParagraphNode(XMLDocumentObject));
      return oCellNode;
    }

    /// <summary>
    /// Mirrors Table's border helper, but uses this side's own width. A width of 0 yields none with
    /// 0.
    /// </summary>
    private void SetAttributesForTableCellBorderNode(ref XmlNode oBorderNode, XmlDocument oXMLDocument, int intBorder) {
      SetAttributesForBorderNode(ref oBorderNode, oXMLDocument, Table.Auto, intBorder > 0 ? Table.Single : Table.None, intBorder, 0);
    }

    /// <summary>
    /// The value is appended before the type, and type is always dxa. The number comes from
    /// GetWordUnitValue, not the raw padding.
    /// </summary>
    private void SetAttributesForTableCellPaddingNode(ref XmlNode oPaddingNode, XmlDocument oXMLDocument, int intPadding) {
      oPaddingNode.Attributes.Append(oXMLDocument.CreateAttribute(Table.WidthValueAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
      oPaddingNode.Attributes.Append(oXMLDocument.CreateAttribute(Table.WidthTypeAttribute, "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
      oPaddingNode.Attributes[Table.WidthValueAttribute].Value = GetWordUnitValue(intPadding);
      oPaddingNode.Attributes[Table.WidthTypeAttribute].Value = Table.DTX;
    }
  }
}
