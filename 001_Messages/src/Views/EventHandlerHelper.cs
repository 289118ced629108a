/*
 * Static input filters for numeric text boxes, called from view event handlers with a StringFormat
 * that picks one of four formats: positive or signed decimals of up to nine characters with two
 * decimals, or positive or signed integers of up to six digits. The text-input and paste handlers
 * first build the text as it would read after the edit, with the current selection replaced, and
 * then match it against that format's regular expression. The key-down handlers drop keys that
 * cannot lead to a valid text before any text arrives. The DoubleBox and IntBox handlers filter
 * keys against UIConstants key sets rather than a format.
 */
using GalaSoft.MvvmLight;
using Gu.Wpf.NumericInput;
using SelraVio;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RaldaZa.Views
{
    public static class EventHandlerHelper
    {
        /// <summary>
        /// Returns the would-be text and the regex for stringFormat without deciding; the caller
        /// must match them and set e.Handled. Both outputs stay null only when sender is not a
        /// TextBox, and then the input is swallowed.
        /// </summary>
        public static void GenericNumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e, StringFormat stringFormat, out Regex regex, out string resultingText)
        {
            regex = null;
            resultingText = null;

            TextBox textBox = sender as TextBox;

            if (textBox == null)
            {
                e.Handled = true;
                return;
            }

            // Builds the text as it would read after typing: the selection is removed and e.Text
            // is inserted at its start, so typing over a selection replaces it.
            resultingText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            resultingText = resultingText.Insert(textBox.SelectionStart, e.Text);

            switch (stringFormat)
            {
                case StringFormat.NineCharsPositiveFloatString:
                {
                    // Allows a lone 0, or one to six integer digits with no leading zero, plus up
                    // to two decimals. 999999.99 fills nine characters, and a trailing dot such as
                    // 12. matches so the user can keep typing.
                    regex = new Regex("^(0|[0-9](\\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\\.[0-9]{0,2})?)$");
                    resultingText = CleanupFloatString(resultingText);
                    break;
                }

                case StringFormat.NineCharsFloatString:
                {
                    // Same as the positive form but with a leading minus, which costs one integer
                    // digit so that -99999.99 still fits in nine characters. A bare - matches so a
                    // negative number can be started.
                    regex = new Regex("^(-|0|-[0-9](\\.[0-9]{0,2})?|-[1-9][0-9]{0,4}(\\.[0-9]{0,2})?|[0-9](\\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\\.[0-9]{0,2})?)$");
                    resultingText = CleanupFloatString(resultingText);
                    break;
                }

                case StringFormat.SixCharsPositiveIntegerString:
                {
                    // A lone 0 or one to six digits without a leading zero, so 007 is rejected.
                    regex = new Regex("^(0|[1-9][0-9]{0,5})$");
                    break;
                }

                // Any other format, including SixCharsIntegerString, falls back to the signed
                // integer rule: a bare -, 0, -1 to -99999, or 1 to 999999.
                case StringFormat.SixCharsIntegerString:
                default:
                {
                    regex = new Regex("^(-|0|-[1-9][0-9]{0,4}|[1-9][0-9]{0,5})$");
                    break;
                }
            }
            return;
        }

        /// <summary>
        /// Normalizes a candidate decimal text. Runs of dots collapse to one; the loop is needed
        /// because a single Replace pass turns ... into .. only. Digits past the second after the
        /// last dot are dropped, and a text with no dot that is longer than two characters gets a
        /// dot before its last two characters.
        /// </summary>
        public static string CleanupFloatString(string resultingTextToClean)
        {
            while (resultingTextToClean.Contains(".."))
            {
                resultingTextToClean = resultingTextToClean.Replace("..", ".");
            }

            int lastDotIndex = resultingTextToClean.LastIndexOf(".");

            if (lastDotIndex > -1)
            {
                // True when more than two characters follow the dot: 12.345 has lastDotIndex 2 and
                // length 6, and 5 > 4, so it is cut to 12.34.
                if (resultingTextToClean.Length - 1 > lastDotIndex + 2)
                {
                    resultingTextToClean = resultingTextToClean.Substring(0, lastDotIndex + 3);
                }
            }
            else if (resultingTextToClean.Length > 2)
            {
                // With no dot, the last two characters become decimals: 1234 becomes 12.34 and 123
                // becomes 1.23, while 12 is left unchanged.
                resultingTextToClean = resultingTextToClean.Substring(0, resultingTextToClean.Length - 2) + "." + resultingTextToClean.Substring(resultingTextToClean.Length - 2, 2);
            }

            return resultingTextToClean;
        }

        /// <summary>
        /// Blocks keys before they produce text: Space always, a minus where the format or caret
        /// position cannot take a sign, and Backspace or Delete in decimal formats when they would
        /// remove the dot from a text close to MaxLength. Keys not handled here go on to text
        /// input.
        /// </summary>
        public static void GenericNumericTextBox_PreviewKeyDown(object sender, KeyEventArgs e, StringFormat stringFormat)
        {
            TextBox textBox = sender as TextBox;

            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }

            // A minus gets through only as the first character: with the caret at index 0 and no
            // selection, or with a selection starting at index 0 that it replaces.
            if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
            {
                if (stringFormat == StringFormat.NineCharsPositiveFloatString || stringFormat == StringFormat.SixCharsPositiveIntegerString)
                {
                    e.Handled = true;
                    return;
                }
                // When the text is a lone 0, the minus replaces the 0 outright if the 0 is
                // selected or the caret is before it, and the caret is left after the sign. Any
                // other caret position drops the key.
                if (textBox.Text == "0")
                {
                    if (textBox.SelectionLength == 1 || textBox.CaretIndex == 0)
                    {
                        e.Handled = true;
                        textBox.Text = "-";
                        textBox.CaretIndex = 1;
                        return;
                    }

                    e.Handled = true;
                    return;
                }

                if (textBox.SelectionLength == 0 && textBox.CaretIndex > 0)
                {
                    e.Handled = true;
                    return;
                }

                if (textBox.SelectionLength > 0 && textBox.SelectionStart > 0)
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Back)
            {
                if (stringFormat != StringFormat.NineCharsFloatString && stringFormat != StringFormat.NineCharsPositiveFloatString)
                {
                    return;
                }
                // Backspace at Length-2 removes the third character from the end, which is the dot
                // of a text with two decimals. It is refused when Length + 3 - selected length
                // exceeds MaxLength: with MaxLength 9, text 999999.99 and the caret at 7, this
                // gives 12 > 9.
                if ((textBox.CaretIndex == (textBox.Text.Length - 2) || textBox.SelectedText.Contains(".")) && textBox.Text.Length + 3 - textBox.SelectedText.Length > textBox.MaxLength)
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Delete)
            {
                if (stringFormat != StringFormat.NineCharsFloatString && stringFormat != StringFormat.NineCharsPositiveFloatString)
                {
                    return;
                }
                // Delete at Length-3 removes the character after the caret, which again is the dot
                // of a two-decimal text, and the same length check applies.
                if (textBox.CaretIndex == (textBox.Text.Length - 3) || textBox.SelectedText.Contains("."))
                {
                    if (textBox.Text.Length + 3 - textBox.SelectedText.Length > textBox.MaxLength)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The clipboard string replaces the selection, and the result must match the format's
        /// pattern or the paste is cancelled. Unlike text input, no CleanupFloatString step runs,
        /// so a pasted 1234 stays an integer text. commandCancelled reports the cancel to the
        /// caller, and resultingText is set whenever a text box was found, even on cancel.
        /// </summary>
        public static void GenericNumericTextBox_Pasting(object sender, DataObjectPastingEventArgs e, StringFormat stringFormat, out string resultingText, out bool commandCancelled)
        {
            resultingText = null;
            commandCancelled = false;
            var textBoxText = (string)e.DataObject.GetData(typeof(string));
            if (textBoxText == null)
            {
                e.CancelCommand();
                commandCancelled = true;
                return;
            }
            var textBox = sender as TextBox;

            // When sender is not a TextBox, e.OriginalSource is tried before the paste is refused.
            if (textBox == null)
            {
                textBox = e.OriginalSource as TextBox;
                if (textBox == null)
                {
                    e.CancelCommand();
                    commandCancelled = true;
                    return;
                }
            }
            resultingText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            resultingText = resultingText.Insert(textBox.SelectionStart, textBoxText);

            Regex currentRegex;

            switch (stringFormat)
            {
                case StringFormat.NineCharsPositiveFloatString:
                {
                    currentRegex = new Regex("^(0|[0-9](\\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\\.[0-9]{0,2})?)$");
                    break;
                }

                case StringFormat.NineCharsFloatString:
                {
                    currentRegex = new Regex("^(-|0|-[0-9](\\.[0-9]{0,2})?|-[1-9][0-9]{0,4}(\\.[0-9]{0,2})?|[0-9](\\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\\.[0-9]{0,2})?)$");
                    break;
                }

                case StringFormat.SixCharsPositiveIntegerString:
                {
                    currentRegex = new Regex("^(0|[1-9][0-9]{0,5})$");
                    break;
                }

                default:
                {
                    currentRegex = new Regex("^(-|0|-[1-9][0-9]{0,4}|[1-9][0-9]{0,5})$");
                    break;
                }
            }

            if (!currentRegex.IsMatch(resultingText))
            {
                e.CancelCommand();
                commandCancelled = true;
            }
        }

        /// <summary>
        /// Lets a key through only if it is in the move, deletion or DoubleBox key sets from
        /// UIConstants; every other key is swallowed. The positive and integer variants below
        /// differ only in the third set.
        /// </summary>
        public static void GenericDoubleBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!UIConstants.MOVE_KEYS.Contains(e.Key) && !UIConstants.DELETION_KEYS.Contains(e.Key) && !UIConstants.DOUBLEBOX_ALLOWED_KEYS.Contains(e.Key))
            {
                e.Handled = true;
                return;
            }
        }

        public static void GenericPositiveDoubleBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!UIConstants.MOVE_KEYS.Contains(e.Key) && !UIConstants.DELETION_KEYS.Contains(e.Key) && !UIConstants.POSITIVE_DOUBLEBOX_ALLOWED_KEYS.Contains(e.Key))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Limits a DoubleBox to one dot and two decimals by checking the text the keystroke would
        /// produce. Typing 1 at the end of 3.14 gives 3.141: length 5 minus 1 minus dot index 1 is
        /// 3, which is above 2, so the key is blocked.
        /// </summary>
        public static void GenericDoubleBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox doubleBox = sender as DoubleBox;
            string currentInput = doubleBox.Text;

            currentInput = currentInput.Remove(doubleBox.SelectionStart, doubleBox.SelectionLength);
            currentInput = currentInput.Insert(doubleBox.CaretIndex, e.Text);

            if (currentInput.Contains("."))
            {
                if (currentInput.Count(character => character == '.') > 1)
                {
                    e.Handled = true;
                    return;
                }

                int indexOfDot = currentInput.IndexOf(".");

                if (currentInput.Length - 1 - indexOfDot > 2)
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        public static void GenericIntBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!UIConstants.MOVE_KEYS.Contains(e.Key) && !UIConstants.DELETION_KEYS.Contains(e.Key) && !UIConstants.INTBOX_ALLOWED_KEYS.Contains(e.Key))
            {
                e.Handled = true;
                return;
            }
        }

        public static void GenericPositiveIntBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!UIConstants.MOVE_KEYS.Contains(e.Key) && !UIConstants.DELETION_KEYS.Contains(e.Key) && !UIConstants.POSITIVE_INTBOX_ALLOWED_KEYS.Contains(e.Key))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same paste check as GenericNumericTextBox_Pasting, but with no outputs and no
        /// OriginalSource fallback: a sender that is not a TextBox cancels the paste at once.
        /// </summary>
        public static void GenericNumberBox_Pasting(object sender, DataObjectPastingEventArgs e, StringFormat stringFormat)
        {
            if (!(sender is TextBox))
            {
                e.CancelCommand();
                return;
            }
            string resultingText;
            var textBoxText = (string)e.DataObject.GetData(typeof(string));
            if (textBoxText == null)
            {
                e.CancelCommand();
                return;
            }
            var textBox = sender as TextBox;

            if (textBox == null)
            {
                e.CancelCommand();
                return;
            }
            resultingText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            resultingText = resultingText.Insert(textBox.SelectionStart, textBoxText);

            Regex currentRegex;

            switch (stringFormat)
            {
                case (StringFormat.NineCharsPositiveFloatString):
                {
                    currentRegex = new Regex("^(0|[0-9](\\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\\.[0-9]{0,2})?)$");
                    break;
                }

                case StringFormat.NineCharsFloatString:
                {
                    currentRegex = new Regex("^(-|0|-[0-9](\\.[0-9]{0,2})?|-[1-9][0-9]{0,4}(\\.[0-9]{0,2})?|[0-9](\\.[0-9]{0,2})?|[1-9][0-9]{0,5}(\\.[0-9]{0,2})?)$");
                    break;
                }

                case StringFormat.SixCharsPositiveIntegerString:
                {
                    currentRegex = new Regex("^(0|[1-9][0-9]{0,5})$");
                    break;
                }

                default:
                {
                    currentRegex = new Regex("^(-|0|-[1-9][0-9]{0,4}|[1-9][0-9]{0,5})$");
                    break;
                }
            }


            if (!currentRegex.IsMatch(resultingText))
            {
                e.CancelCommand();
            }
        }
    }
}
