/*
 * A TextBox that accepts only digits. Typed and pasted text is checked with isNumberic and blocked
 * when any character is not a digit. Space is swallowed in PreviewKeyDown, because in WPF the
 * space key does not reliably arrive through PreviewTextInput. Emptying the box puts "0" back and
 * selects it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace quaravel.WeChat.SubWindows
{
    public class NumbericBox : TextBox
    {
        public NumbericBox()
        {
            this.AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(NumbericBox_Pasting));
            this.PreviewKeyDown += new KeyEventHandler(NumbericBox_PreviewKeyDown);
            this.PreviewTextInput += new TextCompositionEventHandler(NumbericBox_PreviewTextInput);
            this.TextChanged += new TextChangedEventHandler(NumbericBox_TextChanged);
        }

        /// <summary>
        /// 粘贴事件
        /// </summary>
        void NumbericBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted text is checked as a whole; a paste with no string data is cancelled.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                if (!isNumberic((string)e.DataObject.GetData(typeof(String))))
                {
                    e.CancelCommand();
                    e.Handled = true;
                }
                e.Handled = false;
            }
            else
            {
                e.CancelCommand();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 按键事件
        /// </summary>
        void NumbericBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Blocks space, which otherwise reaches the text without passing through the digit
            // check.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// 输入事件
        /// </summary>
        void NumbericBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each text composition must consist only of digits, or it is blocked before reaching
            // the box.
            if (!isNumberic(e.Text))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// 文本改变事件
        /// </summary>
        void NumbericBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text here raises TextChanged again, but "0" is not whitespace, so that
            // second call changes nothing. Selecting all lets the next digit replace the 0.
            if (string.IsNullOrWhiteSpace(this.Text))
            {
                this.Text = "0";
                this.SelectAll();
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        public static bool isNumberic(string text)
        {
            // Empty text is refused, so an empty paste is cancelled.
            if (string.IsNullOrEmpty(text))
                return false;

            foreach (char c in text)
            {
                // char.IsDigit accepts any Unicode decimal digit, for example full-width ones, not
                // just 0 to 9.
                if (!char.IsDigit(c))
                    return false;
            }
            return true;
        }
    }
}
