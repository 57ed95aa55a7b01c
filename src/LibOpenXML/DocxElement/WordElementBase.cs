namespace cz.belletix.LibOpenXML.DocxElement
{
    using System.Xml;

    /// <summary>
    /// Mateřská třída všech XML elementů používaných v DOCX dokumentu.
    /// </summary>
    public abstract class WordElementBase
    {
        #region Protected Methods

        /// <summary>
        /// Vrací <see cref="string" /> reprezentující procentuální velikost, jakou požadujeme vrátit.
        /// </summary>
        /// <param name="intPercent">Velikost procent, kterou chceme vrátit.</param>
        /// <returns>Vrací <see cref="string" /> reprezentující <paramref name="intPercent" />*50.</returns>
        protected virtual string GetPercentValue(int intPercent)
        {
            // Multiplies by 50, so 100 gives "5000". Large inputs overflow int silently, because
            // the project does not enable checked arithmetic by default.
            return (intPercent * 50).ToString();
        }

        /// <summary>
        /// Vrací <see cref="String" /> reprezentující velikost v pixelech pro XML node.
        /// </summary>
        /// <param name="FontPixelWidth">Velikost v px</param>
        /// <returns>Velikost v px</returns>
        protected virtual string GetWordFontWidth(int FontPixelWidth)
        {
            // Doubles the value, so 11 gives "22". Paragraph writes this result into both sz and
            // szCs, so the size is effectively given in half-points.
            return (FontPixelWidth * 2).ToString();
        }

        /// <summary>
        /// Vrací <see cref="string" /> reprezentující hodnotu enumerátoru pro nastavení horizontálního zarovnání.
        /// </summary>
        /// <param name="AligntType">Zarovnání</param>
        /// <returns>Zarovnání</returns>
        protected virtual string GetWordHorizontalAlignment(HorizontalAlignmentType AligntType)
        {
            // Any enum value without a case, including None, returns an empty string. Paragraph
            // only calls this when the alignment is not None.
            string ReturnValue = string.Empty;
            switch (AligntType)
            {
                case HorizontalAlignmentType.Block:
                    // Block maps to "both", the word-processing value for justified text. It is
                    // not "justify".
                    ReturnValue = "both";
                    break;
                case HorizontalAlignmentType.Center:
                    ReturnValue = "center";
                    break;
                case HorizontalAlignmentType.Left:
                    ReturnValue = "left";
                    break;
                case HorizontalAlignmentType.Right:
                    ReturnValue = "right";
                    break;
            }

            return ReturnValue;
        }

        /// <summary>
        /// Vrací <see cref="String" /> reprezentující velikost v pixelech pro XML node.
        /// </summary>
        /// <param name="Pixels">Velikost v px</param>
        /// <returns>Velikost v px</returns>
        protected virtual string GetWordUnitValue(int Pixels)
        {
            // Multiplies by 8, so 2 px gives "16". The border size goes through this scaling; the
            // border space is given in points as it is.
            return (Pixels * 8).ToString();
        }

        /// <summary>
        /// Vrací <see cref="string" /> reprezentující hodnotu enumerátoru pro nastavení vertikálního zarovnání.
        /// </summary>
        /// <param name="VAlignType">Zarovnání</param>
        /// <returns>Zarovnání</returns>
        protected virtual string GetWordVerticalAlignment(VerticalAlignmentType VAlignType)
        {
            // An unmatched enum value returns an empty string. The caller would then write an
            // empty val attribute.
            string ReturnValue = string.Empty;
            switch (VAlignType)
            {
                case VerticalAlignmentType.Bottom:
                    ReturnValue = "bottom";
                    break;
                case VerticalAlignmentType.Middle:
                    // Middle maps to "center", because the markup has no "middle" value.
                    ReturnValue = "center";
                    break;
                case VerticalAlignmentType.Top:
                    ReturnValue = "top";
                    break;
            }

            return ReturnValue;
        }

        /// <summary>
        /// Metoda nastaví atributy pro element pro ohraničení, který je předán pomocí parametru <paramref name="oBorderNode" />.
        /// </summary>
        /// <param name="oBorderNode">Ohraničení, které chceme naformátovat.</param>
        /// <param name="oXMLDocument">
        /// Instance <see cref="XmlNode" />, kterou bude použita pro nastavování attributů do ohraničení.
        /// </param>
        /// <param name="Color">Barva ohraničení</param>
        /// <param name="Value">Hodnota ohraničení</param>
        /// <param name="PixelsSize">Velikost v px</param>
        /// <param name="PixelsSpace">Mezera v px</param>
        protected virtual void SetAttributesForBorderNode(ref XmlNode oBorderNode, XmlDocument oXMLDocument, string Color, string Value, int PixelsSize, int PixelsSpace)
        {
            // All four attributes are created in the WordprocessingML namespace first. The indexer
            // lookups below find them by name and would return null if they had not been appended.
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("color", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace));
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("sz", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace));
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("space", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace));
            oBorderNode.Attributes.Append(oXMLDocument.CreateAttribute("val", cz.belletix.OpenXML.LibXLSX.WordMLNamespaces.WordprocessingNameSpace));
            oBorderNode.Attributes["color"].Value = Color;
            oBorderNode.Attributes["sz"].Value = GetWordUnitValue(PixelsSize);
            oBorderNode.Attributes["space"].Value = PixelsSpace.ToString();
            oBorderNode.Attributes["val"].Value = Value;
        }

        #endregion Protected Methods
    }
}
