using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace quaravel.WeChat.Core.Util
{
    public static class ExButton
    {
        /// <summary>
        /// Raises the button's Click, as a click would.
        /// </summary>
        public static void PerformClick(this Button button)
        {
            button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }
    }
}
