/*
 * Holds the name, identifier and text of a legacy Word text form field and writes it into a
 * WordprocessingML paragraph. Paragraph.GetTexts looks an instance up in a paragraph's DataFields
 * list when the paragraph text has a matching bracketed placeholder.
 * Paragraph.CreateWordParagraphNode then calls CreateWordDataFieldTextNode with the paragraph
 * element it is building. That method appends a start bookmark, the five runs of a complex field
 * and an end bookmark directly to the paragraph. Name serves as both the bookmark name and the
 * field name, Id pairs the two bookmarks, and Text is both the field default and the shown result.
 */
namespace cz.belletix.LibOpenXML.DocxElement
{
    using System;
    using System.Xml;

    using cz.belletix.OpenXML.LibXLSX;

    /// <summary>
    /// Pevně definovaný textový element, vytvořený do DOCX šablony pomocí programu Microsoft Word.
    /// </summary>
    [Serializable]
    public class DataFieldText : WordElementBase
    {
        #region Private Fields

        /// <summary>
        /// Backing value for Id, written into the id attribute of both bookmarkStart and
        /// bookmarkEnd so that the two ends pair up.
        /// </summary>
        private int m_intId;

        /// <summary>
        /// Backing value for Name, used as the bookmark name and as the val of the form field's
        /// name element.
        /// </summary>
        private string m_strName;

        /// <summary>
        /// Backing value for Text, written twice: as the textInput default and as the visible text
        /// between the separate and end field characters.
        /// </summary>
        private string m_strText;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Inicializuje novou instanci třídy <see cref="DataFieldText" />.
        /// </summary>
        public DataFieldText()
        {
            // int.MinValue marks DocumentItemId and Id as unset; if Id is left so, both bookmarks
            // get the id "-2147483648". Name and Text start as empty strings rather than null.
            this.DocumentItemId = int.MinValue;
            this.Id = int.MinValue;
            this.Name = string.Empty;
            this.Text = string.Empty;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Local element and attribute names only; the namespace is supplied separately at each
        /// CreateElement or AppendNewAttribute call.
        /// </summary>
        public const string BookmarkEndNode = "bookmarkEnd";
        public const string BookmarkStartNode = "bookmarkStart";
        public const string CalculateOnExitNode = "calcOnExit";

        public const string DefaultNode = "default";

        public const string EnabledNode = "enabled";

        public const string FieldCharacterNode = "fldChar";

        public const string FieldCharacterTypeAttribute = "fldCharType";

        public const string FormFieldDataNode = "ffData";

        public const string IdAttribute = "id";

        public const string InStringNode = "instrText";

        public const string NameAttribute = "name";

        public const string NameNode = "name";

        public const string NoProofNode = "noProof";

        public const string SpaceAttribute = "space";

        public const string TextInputNode = "textInput";

        public const string ValueAttribute = "val";

        /// <summary>
        /// Gets nebo sets ID vazebního prvku do tabulky dokumentů raportů typu <see cref="int" />.
        /// </summary>
        public int DocumentItemId { get; set; }

        /// <summary>
        /// Gets akutální hodnota ID prvku typu <see cref="int" />.
        /// </summary>
        public int Id
        {
            get
            {
                return this.m_intId;
            }

            set
            {
                this.m_intId = value;
            }
        }

        /// <summary>
        /// Gets nebo sets jméno prvku typu <see cref="string" />.
        /// </summary>
        public string Name
        {
            get
            {
                return this.m_strName;
            }

            set
            {
                this.m_strName = value;
            }
        }

        /// <summary>
        /// Gets nebo sets text, které obsahuje element typu <see cref="string" />.
        /// </summary>
        public string Text
        {
            get
            {
                return this.m_strText;
            }

            set
            {
                this.m_strText = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Vrací fixní textový políčko v XML formátu definovaného technologií Microsoft Office Open XML (OOXML)
        /// </summary>
        /// <param name="XMLDocumentObject">
        /// Dokument typu <see cref="XmlDocument" />, který slouží jako nadřazený element k elementu.
        /// </param>
        /// <param name="ParagraphNode">Odstavec, do kterého se políčko vloží.</param>
        public void CreateWordDataFieldTextNode(XmlDocument XMLDocumentObject, ref XmlNode ParagraphNode)
        {
            // The end bookmark carries only the id, which matches the start bookmark's id; it is
            // built first but appended last.
            XmlNode EndBookmark = XMLDocumentObject.CreateElement(BookmarkEndNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            EndBookmark.AppendNewAttribute(XMLDocumentObject, IdAttribute, this.Id.ToString(), cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            // The bookmark spans the whole field, so it takes the field's Name and wraps all five
            // runs.
            XmlNode StartBookmark = XMLDocumentObject.CreateElement(BookmarkStartNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            StartBookmark.AppendNewAttribute(XMLDocumentObject, NameAttribute, this.Name, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            StartBookmark.AppendNewAttribute(XMLDocumentObject, IdAttribute, this.Id.ToString(), cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            // calcOnExit with val 0 turns off recalculation of fields when the user leaves this
            // form field.
            XmlNode CalculateOnExit = XMLDocumentObject.CreateElement(CalculateOnExitNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            CalculateOnExit.AppendNewAttribute(XMLDocumentObject, ValueAttribute, "0", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            // The default of the text input is Text, the same string that the result run shows.
            XmlNode DefaultValue = XMLDocumentObject.CreateElement(DefaultNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            DefaultValue.AppendNewAttribute(XMLDocumentObject, ValueAttribute, Text, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            XmlNode Enabled = XMLDocumentObject.CreateElement(EnabledNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            XmlNode FieldCharacterEnd;
            // Only the begin field character gets the ffData child; the separate and end
            // characters stay bare.
            XmlNode FieldCharacterStart = XMLDocumentObject.CreateElement(FieldCharacterNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            FieldCharacterStart.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "begin", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            XmlNode FieldCharacterSeparate;

            XmlNode FormFieldData = XMLDocumentObject.CreateElement(FormFieldDataNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            XmlNode InString;

            // The local variable Name shadows the property here, so this.Name is needed to read
            // the field's name.
            XmlNode Name = XMLDocumentObject.CreateElement(NameNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            Name.AppendNewAttribute(XMLDocumentObject, ValueAttribute, this.Name, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            XmlNode NoProof;

            XmlNode ParagraphNodeFormTextInput;
            XmlNode ParagraphNodeFieldEnd;
            XmlNode ParagraphNodeFieldBegin;
            XmlNode ParagraphNodeFieldInstruction;
            XmlNode ParagraphNodeFieldSeparate;
            XmlNode ParagraphNodeProperties;

            XmlNode TextInput = XMLDocumentObject.CreateElement(TextInputNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            // The instruction run holds FORMTEXT padded with one space on each side, marking the
            // field as a text form field; a space attribute set to preserve is added to it.
            InString = XMLDocumentObject.CreateElement(InStringNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            InString.AppendNewAttribute(XMLDocumentObject, SpaceAttribute, "preserve");
            InString.InnerText = " FORMTEXT ";

            FieldCharacterSeparate = XMLDocumentObject.CreateElement(FieldCharacterNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            FieldCharacterSeparate.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "separate", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            FieldCharacterEnd = XMLDocumentObject.CreateElement(FieldCharacterNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            FieldCharacterEnd.AppendNewAttribute(XMLDocumentObject, FieldCharacterTypeAttribute, "end", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            // Each part of the field sits in its own run (r element): begin, instruction,
            // separate, result and end, the sequence a Word complex field is made of.
            ParagraphNodeFieldEnd = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            ParagraphNodeFieldBegin = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            ParagraphNodeFieldInstruction = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            ParagraphNodeFieldSeparate = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            ParagraphNodeFormTextInput = XMLDocumentObject.CreateElement(Paragraph.ContentRowNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            // The result run gets run properties with noProof, so the filled-in text is left out
            // of spelling and grammar checks.
            ParagraphNodeProperties = XMLDocumentObject.CreateElement(Paragraph.ContentRowPropertyNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            NoProof = XMLDocumentObject.CreateElement(NoProofNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);

            // The visible result repeats Text, so the field shows its default value.
            XmlNode TextNode = XMLDocumentObject.CreateElement(Paragraph.ContentTextNode, cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace);
            TextNode.InnerText = Text;

            TextInput.AppendChild(DefaultValue);

            // Children of ffData go in the order name, enabled, calcOnExit, textInput; enabled has
            // no val, which reads as on.
            FormFieldData.AppendChild(Name);
            FormFieldData.AppendChild(Enabled);
            FormFieldData.AppendChild(CalculateOnExit);
            FormFieldData.AppendChild(TextInput);

            // ffData is nested inside the begin fldChar, where form field data belongs.
            FieldCharacterStart.AppendChild(FormFieldData);

            ParagraphNodeFieldBegin.AppendChild(FieldCharacterStart);

            ParagraphNodeFieldInstruction.AppendChild(InString);

            ParagraphNodeFieldSeparate.AppendChild(FieldCharacterSeparate);

            ParagraphNodeProperties.AppendChild(NoProof);

            ParagraphNodeFormTextInput.AppendChild(ParagraphNodeProperties);
            ParagraphNodeFormTextInput.AppendChild(TextNode);

            ParagraphNodeFieldEnd.AppendChild(FieldCharacterEnd);

            // The seven nodes go straight into ParagraphNode, not into a wrapping run, so the
            // caller must pass the p element itself; the parameter is only appended to, never
            // replaced. The final order is bookmarkStart, begin, instruction, separate, result,
            // end, bookmarkEnd.
            ParagraphNode.AppendChild(StartBookmark);
            ParagraphNode.AppendChild(ParagraphNodeFieldBegin);
            ParagraphNode.AppendChild(ParagraphNodeFieldInstruction);
            ParagraphNode.AppendChild(ParagraphNodeFieldSeparate);
            ParagraphNode.AppendChild(ParagraphNodeFormTextInput);
            ParagraphNode.AppendChild(ParagraphNodeFieldEnd);
            ParagraphNode.AppendChild(EndBookmark);
        }

        #endregion Public Methods
    }
}
