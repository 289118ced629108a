namespace SelraVio
{
    /// <summary>
    /// Defines all format for string generated for ini settings across all of QH2GOTouch apps
    /// </summary>
    public enum StringFormat
    {
        /// <summary>
        /// Format string to display 6 characters long strings
        /// </summary>
        /// <example>999999 or -99999</example>
        SixCharsIntegerString,
        
        /// <summary> Format string to display 6 characters long strings - but not with letter: '+', '-', '.', 'e', 'E'.</summary>
        SixCharsPositiveIntegerString,
        
        /// <summary> Format string to display 9 characters long strings.</summary>
        NineCharsFloatString,

        /// <summary> Format string to display 9 characters long strings - but not with letter: '+', '-', '.', 'e', 'E'.</summary>
        NineCharsPositiveFloatString
    }
}
