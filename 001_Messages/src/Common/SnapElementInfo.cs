namespace RaldaZa.Common
{
    using SelraVio;

    /// <summary>
    /// A wall element that others snap to: its rectangle in dpi.
    /// </summary>
    public class SnapElementInfo
    {
        /// <summary>
        /// The rectangle of the element in dpi.
        /// </summary>
        public SimpleRectangle RectangleInDpi { get; set; }
    }
}
