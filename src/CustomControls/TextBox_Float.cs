using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

namespace Weltalor.CustomControls
{
    public class TextBox_Float : TextBox
    {
        /// <summary>
        /// This is read once, from the current thread's culture when the type is first used, and
        /// only its first character is kept.
        /// </summary>
        private static char decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
        public TextBox_Float()
        {
            Text = "0";
        }

        public static TextBox_Float NewTextBox_Float(int x, int y, int width, int height)
        {
            return new TextBox_Float()
            {
                Location = new Point(x, y),
                Width = width,
                Height = height
            };
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                //Paste text
                case 0x302:
                    // This is WM_PASTE, and the default paste is replaced. Digits are kept and
                    // other characters are dropped. The first '.' or ',' becomes the separator
                    // only if neither the pasted text so far nor the text outside the selection
                    // holds one. For example, pasting "1,234.5" into an empty box with '.' as
                    // separator inserts "1.2345".
                    var clipboardText = Clipboard.GetText();
                    if (clipboardText != null)
                    {
                        var currentText = Text.Remove(SelectionStart, SelectionLength);
                        var insertText = "";
                        for (int i = 0; i < clipboardText.Length; i++)
                        {
                            if (Char.IsDigit(clipboardText[i]))
                                insertText += clipboardText[i];
                            else if ((".,".Contains(clipboardText[i]) && !(insertText.Contains(decimalSeparator)) &&
                                      !(currentText.Contains(decimalSeparator))))
                                insertText += decimalSeparator;
                        }
                        var r = SelectionStart;
                        Text = currentText.Insert(SelectionStart, insertText);
                        SelectionStart = (r + insertText.Length);
                    }
                    return;
                // This is WM_CHAR. A character no branch accepts reaches the break and is dropped,
                // because base.WndProc is never called for it.
                case 0x0102:
                    int start = SelectionStart;
                    var selectionLength = SelectionLength;
                    if (((ushort)(int)m.WParam) == decimalSeparator)
                    {
                        // The separator is accepted only once, never at the start and never right
                        // after '-'. It replaces the selection by hand, and the caret is moved past
                        // it.
                        var rest = Text.Remove(start, selectionLength);
                        if (start != 0 && (!rest.Contains(decimalSeparator)) && rest[start - 1] != '-')
                        {
                            Text = rest.Insert(start, ((char)(int)m.WParam).ToString());
                            SelectionStart = start + 1;
                            return;
                        }
                    }
                    else if (((ushort)(int)m.WParam) == '-')
                    {
                        if (start == 0 && Text.IndexOf('-') == -1)
                        {
                            base.WndProc(ref m);
                            return;
                        }
                    }
                    else if (Char.IsDigit(((char)(int)m.WParam)))
                    {
                        // A digit is let through only if the resulting text still parses as a
                        // double in the current culture.
                        var s = Text.Remove(start, selectionLength).Insert(start, ((char)(int)m.WParam).ToString());
                        double x;
                        if (Double.TryParse(s, out x))
                        {
                            base.WndProc(ref m);
                            return;
                        }
                    }
                    else if ((int)m.WParam == 8)
                    {
                        base.WndProc(ref m);
                        return;
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        public float _Value
        {
            get
            {
                // An empty box, or one that holds no number yet such as a lone '-', yields
                // PositiveInfinity as a "no value" marker.
                float value;
                if (!float.TryParse(Text.Replace(decimalSeparator == ',' ? '.' : ',', decimalSeparator), out value))
                    return Single.PositiveInfinity;
                return value;
            }
            set
            {
                Text = value.ToString();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Setting Text here raises this handler again. The second pass finds nothing to
            // replace, so the recursion ends there.
            switch (decimalSeparator)
            {
                case ',':
                    if (Text.Contains('.'))
                        Text = Text.Replace('.', decimalSeparator);
                    break;
                case '.':
                    if (Text.Contains(','))
                        Text = Text.Replace(',', decimalSeparator);
                    break;
            }
            base.OnTextChanged(e);
        }
    }
}
