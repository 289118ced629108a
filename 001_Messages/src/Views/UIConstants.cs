using System.Collections.Generic;
using System.Windows.Input;

namespace RaldaZa.Views
{
    /// <summary>
    /// Keys that the numeric boxes let through in their PreviewKeyDown handlers (see EventHandlerHelper).
    /// </summary>
    public static class UIConstants
    {
        /// <summary>
        /// Keys that move the caret or the focus, or confirm or cancel the input.
        /// </summary>
        public static readonly HashSet<Key> MOVE_KEYS = new HashSet<Key>
        {
            Key.Left, Key.Right, Key.Up, Key.Down, Key.Home, Key.End, Key.Tab, Key.Return, Key.Escape
        };

        /// <summary>
        /// Keys that delete characters.
        /// </summary>
        public static readonly HashSet<Key> DELETION_KEYS = new HashSet<Key>
        {
            Key.Back, Key.Delete
        };

        /// <summary>
        /// Keys typed into a box of positive integers: the digits.
        /// </summary>
        public static readonly HashSet<Key> POSITIVE_INTBOX_ALLOWED_KEYS = new HashSet<Key>
        {
            Key.D0, Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9,
            Key.NumPad0, Key.NumPad1, Key.NumPad2, Key.NumPad3, Key.NumPad4, Key.NumPad5, Key.NumPad6, Key.NumPad7, Key.NumPad8, Key.NumPad9
        };

        /// <summary>
        /// Keys typed into a box of integers: the digits and the minus sign.
        /// </summary>
        public static readonly HashSet<Key> INTBOX_ALLOWED_KEYS = new HashSet<Key>(POSITIVE_INTBOX_ALLOWED_KEYS)
        {
            Key.OemMinus, Key.Subtract
        };

        /// <summary>
        /// Keys typed into a box of positive decimals: the digits and the decimal point.
        /// </summary>
        public static readonly HashSet<Key> POSITIVE_DOUBLEBOX_ALLOWED_KEYS = new HashSet<Key>(POSITIVE_INTBOX_ALLOWED_KEYS)
        {
            Key.OemPeriod, Key.Decimal
        };

        /// <summary>
        /// Keys typed into a box of decimals: the digits, the decimal point and the minus sign.
        /// </summary>
        public static readonly HashSet<Key> DOUBLEBOX_ALLOWED_KEYS = new HashSet<Key>(POSITIVE_DOUBLEBOX_ALLOWED_KEYS)
        {
            Key.OemMinus, Key.Subtract
        };
    }
}
