namespace cz.belletix.LibOpenXML.DocxElement
{
    /// <summary>
    /// typ vodorovneho zarovnani
    /// </summary>
    public enum HorizontalAlignmentType
    {
        /// <summary>
        /// zadne zarovnani
        /// </summary>
        None = 0,
        /// <summary>
        /// zarovnani vlevo
        /// </summary>
        Left = 1,
        /// <summary>
        /// zarovnani na stred
        /// </summary>
        Center = 2,
        /// <summary>
        /// zarovnani vpravo
        /// </summary>
        Right = 3,
        /// <summary>
        /// zarovnani do bloku
        /// </summary>
        Block = 4
    }

    /// <summary>
    /// svisle zarovnani
    /// </summary>
    public enum VerticalAlignmentType
    {
        /// <summary>
        /// zadne zarovnani
        /// </summary>
        None = 0,
        /// <summary>
        /// zarovnani nahore
        /// </summary>
        Top = 1,
        /// <summary>
        /// zarovnani uprostred
        /// </summary>
        Middle = 2,
        /// <summary>
        /// zarovnani dole
        /// </summary>
        Bottom = 3
    }
}
