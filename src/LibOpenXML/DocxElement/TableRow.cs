/*
 * Models one table row, w:tr, and relays settings between its parent Table and its cells. Data
 * fields, text fields, the document item id and ContactWithNext are forwarded to the cells when
 * the value changes and when AddCell adds a cell. The parent table link is forwarded on every
 * assignment. The row validates that its cell spans fill the table's column count. It resolves
 * each cell's percentage width from the table's column-width list, and it sizes itself from its
 * tallest cell when writing w:tr.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace cz.belletix.LibOpenXML.DocxElement {
  [Serializable]
  public class TableRow : WordElementBase {
    public const string RowNode = "tr";
    public const string RowHeightNode = "trHeight";
    public const string RowPropertyNode = "trPr";
    private bool bContactWithNext;
    private int intDocumentItemId;
    private List<DataFieldText> oDataFields;
    private List<TextField> oTextFields;
    /// <summary>
    /// Null until Table.AddRow sets it. CheckFormatAndContent and GetCellWidthInPercent dereference
    /// it.
    /// </summary>
    private Table oParentTable;
    private List<TableCell> oCells;

    public TableRow() {
      bContactWithNext = false;
      Cells = new List<TableCell>();
      intDocumentItemId = int.MinValue;
      oDataFields = null;
      oTextFields = null;
      ParentTable = null;
    }

    /// <summary>
    /// Cells are updated only when the reference changes, matching Table's setter. The same list
    /// object is passed to every cell.
    /// </summary>
    public List<DataFieldText> DataFields {
      get => oDataFields;
      set {
        if (oDataFields != value) {
          oDataFields = value;
          for (int i = 0; i < Cells.Count; i++) Cells[i].DataFields = oDataFields;
        }
      }
    }

    public int DocumentItemId {
      get => intDocumentItemId;
      set {
        if (intDocumentItemId != value) {
          intDocumentItemId = value;
          for (int i = 0; i < Cells.Count; i++) Cells[i].DocumentItemId = intDocumentItemId;
        }
      }
    }

    public List<TextField> TextFields {
      get => oTextFields;
      set {
        if (oTextFields != value) {
          oTextFields = value;
          for (int i = 0; i < Cells.Count; i++) Cells[i].TextFields = oTextFields;
        }
      }
    }

    /// <summary>
    /// Internal, and driven by Table.KeepTogether. When true, every cell's paragraph gets KeepNext.
    /// </summary>
    internal bool ContactWithNext {
      get => bContactWithNext;
      set {
        if (bContactWithNext != value) {
          bContactWithNext = value;
          for (int i = 0; i < Cells.Count; i++) Cells[i].ContentParagraph.KeepNext = bContactWithNext;
        }
      }
    }

    internal List<TableCell> Cells {
      get => oCells;
      private set => oCells = value;
    }

    /// <summary>
    /// Unlike the other setters this one has no equality check, so every assignment rewrites
    /// ParentTable on all cells.
    /// </summary>
    internal Table ParentTable {
      get => oParentTable;
      set {
        oParentTable = value;
        for (int i = 0; i < Cells.Count; i++) Cells[i].ParentTable = oParentTable;
      }
    }

    /// <summary>
    /// Copies the row's current state onto the cell. If the row is not yet in a table, ParentTable
    /// is null here and is filled in later when Table.AddRow sets the row's ParentTable.
    /// </summary>
    public void AddCell(TableCell ActualCell) {
      ActualCell.DataFields = DataFields;
      ActualCell.ParentRow = this;
      ActualCell.ParentTable = ParentTable;
      ActualCell.TextFields = TextFields;
      ActualCell.DocumentItemId = intDocumentItemId;
      ActualCell.ContentParagraph.KeepNext = bContactWithNext;
      Cells.Add(ActualCell);
    }

    /// <summary>
    /// Sums ColSpan over the cells. Cells always pass their own check, so the sum covers every
    /// cell. With ColumnCount 3, spans 2 and 1 give 3 and pass, while spans 1 and 1 give 2 and
    /// fail. An empty row passes only when ColumnCount is 0.
    /// </summary>
    public bool CheckFormatAndContent() {
      bool bCheckFormatAndContent = true;
      int i = 0;
      int intColSpan = 0;
      while (bCheckFormatAndContent && i < Cells.Count) {
        intColSpan += Cells[i].ColSpan;
        if (!Cells[i].CheckFormatAndContent()) bCheckFormatAndContent = false;
        i++;
      }
      if (ParentTable.ColumnCount != intColSpan) bCheckFormatAndContent = false;
      return bCheckFormatAndContent;
    }

    public XmlNode CreateWordTableRowNode(XmlDocument XMLDocumentObject) {
      XmlNode oRowNode = XMLDocumentObject.CreateElement(RowNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
      XmlNode oRowPropertyNode;
      XmlNode oRowHeightNode;
      // When this is 0, w:tr gets no trPr and starts directly with its cells.
      int intHeight = GetHeight();
      if (intHeight > 0) {
        oRowPropertyNode = XMLDocumentObject.CreateElement(RowPropertyNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        oRowHeightNode = XMLDocumentObject.CreateElement(RowHeightNode, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The literal "val" is the same name as Table.ValueAttribute.
        oRowHeightNode.Attributes.Append(XMLDocumentObject.CreateAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
        oRowHeightNode.Attributes["val"].Value = intHeight.ToString();
      } else {
        oRowPropertyNode = null;
        oRowHeightNode = null;
      }
      if (oRowPropertyNode != null && oRowHeightNode != null) {
        oRowPropertyNode.AppendChild(oRowHeightNode);
        oRowNode.AppendChild(oRowPropertyNode);
      }
      for (int i = 0; i < Cells.Count; i++) oRowNode.AppendChild(Cells[i].CreateWordTableCellNode(XMLDocumentObject));
      return oRowNode;
    }

    /// <summary>
    /// The column index adds up the spans of the cells before this one, and a cell adds up the
    /// entries of the columns it spans. With spans 2 and 1, the first cell reads entries 0 and 1
    /// and the second cell entry 2. The lookup matches by reference and returns -1 if the cell is
    /// not in this row.
    /// </summary>
    internal int GetCellWidthInPercent(TableCell ActualCell) {
      // An index in ColumnWidthsInPercent that lies past the list's end throws
      // ArgumentOutOfRangeException.
      int intWidthInPercent = -1;
      int intColumn = 0;
      int i = 0;
      while (intWidthInPercent < 0 && i < Cells.Count) {
        if (Cells[i] == ActualCell) {
          intWidthInPercent = ParentTable.ColumnWidthsInPercent[intColumn];
          for (int j = 1; j < Cells[i].ColSpan; j++) intWidthInPercent += ParentTable.ColumnWidthsInPercent[intColumn + j];
        }
        // Advances past every cell, the matched one included, which keeps later lookups aligned
        // with the grid.
        intColumn += Cells[i].ColSpan;
        i++;
      }
      return intWidthInPercent;
    }

    /// <summary>
    /// Takes the largest cell Height and multiplies it by 20. With cell heights 10 and 15 the
    /// result is 300. If every height is 0, the result is 0 and no trPr is written.
    /// </summary>
    private int GetHeight() {
      int intHeight = 0;
      for (int i = 0; i < Cells.Count; i++) if (intHeight < Cells[i].Height) intHeight = Cells[i].Height;
      intHeight *= 20;
      return intHeight;
    }
  }
}
