namespace cz.belletix.LibOpenXML.DocxElement
{
    /// <summary>
    /// Zdruzuje data pro formatovani textu v odstavci
    /// </summary>
    [System.Serializable]
    internal class TextForParagraph
    {
        /// <summary>
        /// vytvoreni nove instance
        /// </summary>
        internal TextForParagraph()
        {
            // Every flag starts off and the text starts empty, so a new instance renders as plain,
            // unformatted empty text until the caller sets values.
            Bold = false;
            Content = string.Empty;
            Italic = false;
            Underline = false;
        }

        /// <summary>
        /// tloustka pismene
        /// </summary>
        internal bool Bold { get; set; }

        /// <summary>
        /// obsah textu
        /// </summary>
        internal string Content { get; set; }

        /// <summary>
        /// kurziva
        /// </summary>
        internal bool Italic { get; set; }

        /// <summary>
        /// podtrzeni textu
        /// </summary>
        internal bool Underline { get; set; }
    }
}
