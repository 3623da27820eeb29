using System;
using System.Windows;

namespace quaravel.WeChat.Core.Util
{
    public enum MsgBoxType
    {
        Info,
        Warning,
        Ask,
        Question,
        Confirm,
        YesNo,
    }

    public static class MsgBox
    {
        /// <summary>
        /// Info and Warning give OK; the others ask Yes or No. owner may be null. Callable from
        /// any thread: the box is shown on the UI thread.
        /// </summary>
        public static MessageBoxResult Show(MsgBoxType type, Window owner, string text)
        {
            var dispatcher = owner != null ? owner.Dispatcher : Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                return (MessageBoxResult)dispatcher.Invoke(new Func<MessageBoxResult>(() => Show(type, owner, text)));
            }
            var button = type == MsgBoxType.Info || type == MsgBoxType.Warning ? MessageBoxButton.OK : MessageBoxButton.YesNo;
            var image = type == MsgBoxType.Info ? MessageBoxImage.Information : type == MsgBoxType.Warning ? MessageBoxImage.Warning : MessageBoxImage.Question;
            return owner != null ? MessageBox.Show(owner, text, "提示", button, image) : MessageBox.Show(text, "提示", button, image);
        }
    }
}
