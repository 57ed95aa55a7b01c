namespace cz.belletix.OpenXML.LibXLSX
{
    /// <summary>
    /// Jmenné prostory WordprocessingML používané prvky z DocxElement.
    /// </summary>
    public static class WordMLNamespaces
    {
        public const string WordprocessingNameSpace = DOCX.NS_W;
    }
}
