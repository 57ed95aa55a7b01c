/*
 * Turns a paragraph's text, which may contain bracket markers for bold, italic and underline as
 * well as bracketed placeholders, into a WordprocessingML p element. GetTexts splits Text at '['
 * into an ordered list of plain segments, TextField items found in TextFields and DataFieldText
 * items found in DataFields. CreateWordParagraphNode writes an optional pPr from ParagraphStyle,
 * KeepNext and HorizontalAlignment, then walks that list. Plain segments become runs with their
 * own rPr, each TextField supplies a node that goes into a run, and each DataFieldText appends its
 * own runs to the paragraph. When FontSize is set, it is turned into sz and szCs once and copied
 * into every plain run; CreateWordPageBreakNode separately builds a paragraph holding only a page
 * break.
 */
namespace cz.belletix.LibOpenXML.DocxElement
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using cz.belletix.OpenXML.LibXLSX;

    /// <summary>
    /// Odstavec obsahující text v zadané formě.
    /// </summary>
    [Serializable]
    public class Paragraph : WordElementBase
    {
        #region Private Fields

        private bool m_Bold;

        /// <summary>
        /// Data fields that placeholders in Text are matched against; null, the constructor
        /// default, means no placeholder becomes a form field.
        /// </summary>
        private List<DataFieldText> m_DataFields;

        private int m_intDocumentItemId;

        /// <summary>
        /// Font size; null leaves runs without sz and szCs.
        /// </summary>
        private int? m_FontSize;

        /// <summary>
        /// None, the constructor default, writes no jc element.
        /// </summary>
        private HorizontalAlignmentType m_HorizontalAlignment;

        private bool m_Italic;

        private bool m_KeepNext;

        private string m_ParagraphStyle;

        private string m_Text;

        /// <summary>
        /// Text fields matched against placeholders in Text in the same way as DataFields; null
        /// skips that lookup.
        /// </summary>
        private List<TextField> m_TextFields;

        private bool m_Underline;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Inicializuje novou instanci třídy <see cref="Paragraph" />.
        /// </summary>
        public Paragraph()
        {
            this.Bold = false;
            // Null lists make GetTexts skip placeholder lookups, and int.MinValue marks
            // DocumentItemId as unset; the paragraph then renders Text with no pPr and no font
            // size.
            this.DataFields = null;
            this.DocumentItemId = int.MinValue;
            this.FontSize = null;
            this.HorizontalAlignment = HorizontalAlignmentType.None;
            this.Italic = false;
            this.KeepNext = false;
            this.ParagraphStyle = string.Empty;
            this.Text = string.Empty;
            this.TextFields = null;
            this.Underline = false;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Local element names in the WordprocessingML namespace; each call site supplies
        /// WordMLNamespaces.WordprocessingNameSpace.
        /// </summary>
        public const string AlignParagraphNode = "jc";

        public const string BoldNode = "b";

        public const string ContentParagraphNode = "p";

        public const string ContentRowNode = "r";

        public const string ContentRowPropertyNode = "rPr";

        public const string ContentTextNode = "t";

        public const string ItalicNode = "i";

        public const string KeepNextNode = "keepNext";

        public const string ParagraphPropertyNode = "pPr";

        public const string ParagraphStyleNode = "pStyle";

        public const string SizeCsNode = "szCs";

        public const string SizeNode = "sz";

        public const string UnderlineNode = "u";

        public const string BreakNode = "br";

        public const string PageAttributeValue = "page";

        public bool Bold
        {
            get
            {
                return this.m_Bold;
            }

            set
            {
                this.m_Bold = value;
            }
        }

        /// <summary>
        /// Gets nebo sets pole datových položek, které se mají zobrazit v odstavci typu
        /// <see cref="List{T}" />.
        /// </summary>
        public List<DataFieldText> DataFields
        {
            get
            {
                return this.m_DataFields;
            }

            set
            {
                this.m_DataFields = value;
            }
        }

        /// <summary>
        /// Gets nebo sets ID vazebního prvku do tabulky dokumentů raportů typu <see cref="int" />.
        /// </summary>
        public int DocumentItemId
        {
            get
            {
                return this.m_intDocumentItemId;
            }

            set
            {
                this.m_intDocumentItemId = value;
            }
        }

        /// <summary>
        /// Gets nebo sets velikost fontu symbolů, které se mají zobrazit v odstavec typu
        /// <see cref="int" />.
        /// </summary>
        public int? FontSize
        {
            get
            {
                return this.m_FontSize;
            }

            set
            {
                this.m_FontSize = value;
            }
        }

        /// <summary>
        /// Gets nebo sets globální vodorovné zarovnání textu v odstavci typu
        /// <see cref="HorizontalAlignmentType" />.
        /// </summary>
        public HorizontalAlignmentType HorizontalAlignment
        {
            get
            {
                return this.m_HorizontalAlignment;
            }

            set
            {
                this.m_HorizontalAlignment = value;
            }
        }

        public bool Italic
        {
            get
            {
                return this.m_Italic;
            }

            set
            {
                this.m_Italic = value;
            }
        }

        public bool KeepNext
        {
            get
            {
                return this.m_KeepNext;
            }

            set
            {
                this.m_KeepNext = value;
            }
        }

        /// <summary>
        /// Gets nebo sets jméno stylu, který se má aplikovat na odstavec typu <see cref="string" />.
        /// </summary>
        public string ParagraphStyle
        {
            get
            {
                return this.m_ParagraphStyle;
            }

            set
            {
                this.m_ParagraphStyle = value;
            }
        }

        /// <summary>
        /// Gets nebo sets text, který se aplikuje v tomto odstavci typu <see cref="string" />.
        /// </summary>
        public string Text
        {
            get
            {
                return this.m_Text;
            }

            set
            {
                this.m_Text = value;
            }
        }

        /// <summary>
        /// Gets nebo sets pole textových položek, které se mají zobrazit v odstavci typu
        /// <see cref="List{T}" />.
        /// </summary>
        public List<TextField> TextFields
        {
            get
            {
                return this.m_TextFields;
            }

            set
            {
                this.m_TextFields = value;
            }
        }

        public bool Underline
        {
            get
            {
                return this.m_Underline;
            }

            set
            {
                this.m_Underline = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Vrací odstavec obsahující XML elementy s textem odstavce.
        /// </summary>
        /// <param name="XMLDocumentObject">
        /// Dokument typu <see cref="XmlDocument" />, který slouží jako nadřazený element k odstavci.
        /// </param>
        /// <returns>Odstavec s obsahem.</returns>
        public XmlNode CreateWordParagraphNode(XmlDocument XMLDocumentObject)
        {
            // NodeRow is the p element; every branch below appends to it, and DataFieldText
            // appends to it through its ref parameter.
            XmlNode NodeRow = XMLDocumentObject.CreateElement(ContentParagraphNode, WordMLNamespaces.WordprocessingNameSpace);

            XmlNode NodeRowAlignment = null;
            XmlNode NodeRowBold;
            XmlNode NodeRowContent = null;
            XmlNode NodeRowFontSizeCs = null;
            XmlNode NodeRowFontSize = null;
            XmlNode NodeRowItalic;
            XmlNode NodeRowProperty = null;
            XmlNode NodeRowUnderline;
            XmlNode NodeRowKeepNext = null;
            XmlNode NodeParagraphStyle = null;

            // pStyle is built only for a non-empty style name, and its val is that name as given.
            if (!string.IsNullOrEmpty(this.ParagraphStyle))
            {
                NodeParagraphStyle = XMLDocumentObject.CreateElement(ParagraphStyleNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
                NodeParagraphStyle.Attributes.Append(XMLDocumentObject.CreateAttribute("val", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace));
                NodeParagraphStyle.Attributes["val"].Value = this.ParagraphStyle;
            }

            if (this.KeepNext)
            {
                NodeRowKeepNext = XMLDocumentObject.CreateElement(KeepNextNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            }

            // sz and szCs are built once as templates and later cloned into each plain run, since
            // a node can have only one parent. Both get the same doubled value, e.g. FontSize 10
            // gives val "20".
            if (this.FontSize.HasValue)
            {
                NodeRowFontSize = XMLDocumentObject.CreateElement(SizeNode, WordMLNamespaces.WordprocessingNameSpace);
                NodeRowFontSizeCs = XMLDocumentObject.CreateElement(SizeCsNode, WordMLNamespaces.WordprocessingNameSpace);
                NodeRowFontSizeCs.Attributes.Append(XMLDocumentObject.CreateAttribute("val", WordMLNamespaces.WordprocessingNameSpace));
                NodeRowFontSizeCs.Attributes["val"].Value = this.GetWordFontWidth(this.FontSize.Value);
                NodeRowFontSize.Attributes.Append(XMLDocumentObject.CreateAttribute("val", WordMLNamespaces.WordprocessingNameSpace));
                NodeRowFontSize.Attributes["val"].Value = this.GetWordFontWidth(this.FontSize.Value);
            }

            // jc val comes from GetWordHorizontalAlignment: Block becomes "both", Center "center",
            // Left "left", Right "right".
            if (this.HorizontalAlignment != HorizontalAlignmentType.None)
            {
                NodeRowAlignment = XMLDocumentObject.CreateElement(AlignParagraphNode, WordMLNamespaces.WordprocessingNameSpace);
                NodeRowAlignment.Attributes.Append(XMLDocumentObject.CreateAttribute("val", WordMLNamespaces.WordprocessingNameSpace));
                NodeRowAlignment.Attributes["val"].Value = this.GetWordHorizontalAlignment(this.HorizontalAlignment);
            }

            // pPr is created only when at least one of its three children will exist, so a plain
            // paragraph gets no empty pPr. FontSize does not count here, because size is written
            // per run.
            if (!string.IsNullOrEmpty(this.ParagraphStyle) || this.HorizontalAlignment != HorizontalAlignmentType.None || this.KeepNext)
                NodeRowProperty = XMLDocumentObject.CreateElement(ParagraphPropertyNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            List<object> Texts = this.GetTexts();

            // Children go into pPr in the order pStyle, keepNext, jc, and pPr is appended before
            // any run, so it is the paragraph's first child.
            if (NodeRowProperty != null)
            {
                if (NodeParagraphStyle != null)
                    NodeRowProperty.AppendChild(NodeParagraphStyle);

                if (NodeRowKeepNext != null)
                    NodeRowProperty.AppendChild(NodeRowKeepNext);

                if (NodeRowAlignment != null)
                    NodeRowProperty.AppendChild(NodeRowAlignment);

                NodeRow.AppendChild(NodeRowProperty);
            }

            // Each item of Texts gets a fresh run. From here on, NodeRowProperty is reused for
            // each run's rPr, since pPr has already been appended.
            for (int i = 0; i < Texts.Count; i++)
            {
                NodeRowContent = XMLDocumentObject.CreateElement(ContentRowNode, WordMLNamespaces.WordprocessingNameSpace);

                if (Texts[i] is TextForParagraph)
                {
                    var NodeRowText = XMLDocumentObject.CreateElement(ContentTextNode, WordMLNamespaces.WordprocessingNameSpace);

                    var TxtPara = (TextForParagraph)Texts[i];
                    // The spaces at the edges of each marked-up segment belong to the text.
                    NodeRowText.AppendNewAttribute(XMLDocumentObject, "xml:space", "preserve");
                    NodeRowText.InnerText = TxtPara.Content;

                    // rPr is written only when the run needs it: either a font size is set or the
                    // segment has its bold, italic or underline flag.
                    if ((NodeRowFontSizeCs != null && NodeRowFontSize != null) || TxtPara.Bold || TxtPara.Italic || TxtPara.Underline)
                    {
                        NodeRowProperty = XMLDocumentObject.CreateElement(ContentRowPropertyNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
                        if (TxtPara.Bold)
                        {
                            NodeRowBold = XMLDocumentObject.CreateElement(BoldNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
                            NodeRowProperty.AppendChild(NodeRowBold);
                        }

                        if (TxtPara.Italic)
                        {
                            NodeRowItalic = XMLDocumentObject.CreateElement(ItalicNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
                            NodeRowProperty.AppendChild(NodeRowItalic);
                        }

                        // Run properties keep the schema order b, i, sz, szCs, u.
                        if (NodeRowFontSizeCs != null && NodeRowFontSize != null)
                        {
                            // Clones are appended so that the template nodes stay free to be
                            // copied again for the next run.
                            NodeRowProperty.AppendChild(NodeRowFontSize.Clone());
                            NodeRowProperty.AppendChild(NodeRowFontSizeCs.Clone());
                        }

                        if (TxtPara.Underline)
                        {
                            NodeRowUnderline = XMLDocumentObject.CreateElement(UnderlineNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
                            NodeRowProperty.AppendChild(NodeRowUnderline);
                        }

                        NodeRowContent.AppendChild(NodeRowProperty);
                    }

                    NodeRowContent.AppendChild(NodeRowText);

                    NodeRow.AppendChild(NodeRowContent);
                }
                else if (Texts[i] is TextField)
                {
                    var FieldText = (TextField)Texts[i];

                    // The TextField builds its own node, which goes into the fresh run; that run
                    // is then appended to the paragraph.
                    NodeRowContent.AppendChild(FieldText.CreateWordTextFieldNode(XMLDocumentObject));

                    NodeRow.AppendChild(NodeRowContent);
                }
                else if (Texts[i] is DataFieldText)
                {
                    // The run created for this item goes unused, because the data field appends
                    // its own bookmarks and runs straight to NodeRow.
                    NodeRowContent = null;
                    var FieldText = (DataFieldText)Texts[i];
                    FieldText.CreateWordDataFieldTextNode(XMLDocumentObject, ref NodeRow);
                }
            }

            return NodeRow;
        }

        /// <summary>
        /// Static: builds a separate paragraph with one run holding a br of type page, independent
        /// of any instance state.
        /// </summary>
        public static XmlNode CreateWordPageBreakNode(XmlDocument XMLDocumentObject)
        {
            XmlNode NodeRow = XMLDocumentObject.CreateElement(ContentParagraphNode, WordMLNamespaces.WordprocessingNameSpace);

            XmlNode NodeRowContent = XMLDocumentObject.CreateElement(ContentRowNode, WordMLNamespaces.WordprocessingNameSpace);

            XmlNode NodeRowBreak = XMLDocumentObject.CreateElement(BreakNode, WordMLNamespaces.WordprocessingNameSpace);
            NodeRowBreak.Attributes.Append(XMLDocumentObject.CreateAttribute("type", WordMLNamespaces.WordprocessingNameSpace));
            NodeRowBreak.Attributes["type"].Value = PageAttributeValue;

            NodeRowContent.AppendChild(NodeRowBreak);

            NodeRow.AppendChild(NodeRowContent);
            return NodeRow;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Metoda zpracuje text v paragrafu, který může a nemusí obsahovat formátovávací značky.
        /// </summary>
        /// <returns>Vrací pole objektů typu <see cref="List{T}" />.</returns>
        private List<object> GetTexts()
        {
            // Items come back in text order. A resolved placeholder item comes right before the
            // TextForParagraph that holds the text following its closing bracket.
            var Texts = new List<object>();
            // Any text containing [B], [I] or [U] also contains '[' and ']', so this test holds
            // exactly when Text contains both characters anywhere. Otherwise, including for an
            // empty Text, the else branch makes one plain segment.
            if ((Text.Contains("[B]") && Text.Contains("[N]")) || (Text.Contains("[I]") && Text.Contains("[N]")) || (Text.Contains("[U]") && Text.Contains("[N]")) || (Text.Contains("[") && Text.Contains("]")))
            {
                // Splitting at '[' leaves a marker name at the start of every later segment.
                // Example: "Hi [B]big[N] end" gives "Hi ", "B]big" and "N] end".
                string[] Segments = Text.Split('[');

                for (int i = 0; i < Segments.Length; i++)
                {
                    var txtPara = new TextForParagraph();

                    // A segment without ']' is kept whole as plain text, as "Hi " is in the
                    // example above.
                    if (Segments[i].Contains("]"))
                    {
                        string[] Sets = Segments[i].Split(']');

                        // Sets[0] is the marker name and Sets[1] the text after it, up to any
                        // further ']'. In the example, "B]big" gives the tag "B" and the content
                        // "big".
                        txtPara.Content = Sets[1];

                        // Names are compared in upper case, so [b] works like [B]. A marker
                        // affects only its own segment, up to the next '['. "N" falls to the
                        // default branch, so " end" stays plain unless a field named [N] is found.
                        switch (Sets[0].ToUpper())
                        {
                            case "B":
                                txtPara.Bold = true;
                                break;

                            case "I":
                                txtPara.Italic = true;
                                break;

                            case "U":
                                txtPara.Underline = true;
                                break;

                            default:

                                if (TextFields != null)
                                {
                                    // The lookup key is the name upper-cased and wrapped in
                                    // brackets again, e.g. [Name] becomes "[NAME]", passed
                                    // together with this paragraph's DocumentItemId; a null result
                                    // adds nothing.
                                    TextField CurrentText = ExtendedMethodes.GetTextFieldByName(TextFields, "[" + Sets[0].ToUpper() + "]", this.DocumentItemId);

                                    if (CurrentText != null)
                                        Texts.Add(CurrentText);
                                }

                                if (DataFields != null)
                                {
                                    // Both lists are searched, so a name found in both adds a
                                    // TextField and then a DataFieldText.
                                    DataFieldText CurrentText = ExtendedMethodes.GetDataFieldTextByName(DataFields, "[" + Sets[0].ToUpper() + "]", this.DocumentItemId);

                                    if (CurrentText != null)
                                        Texts.Add(CurrentText);
                                }

                                break;
                        }
                    }
                    else
                    {
                        // When Text starts with '[', this first segment is empty and still yields
                        // an empty run.
                        txtPara.Content = Segments[i];
                    }

                    // The segment is added even when a field was matched, after the field, so the
                    // text following the placeholder comes next; for a placeholder its flags stay
                    // false.
                    Texts.Add(txtPara);
                }
            }
            else
            {
                // Without brackets the whole Text becomes one unformatted segment.
                Texts.Add(new TextForParagraph { Content = Text });
            }

            return Texts;
        }

        #endregion Private Methods
    }
}
