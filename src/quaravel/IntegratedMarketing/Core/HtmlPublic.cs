using System.Runtime.InteropServices;
using WeChat.Login;

namespace quaravel.IntegratedMarketing.Core
{
    /// <summary>
    /// The object the trial window's page script calls (window.external).
    /// </summary>
    [ComVisible(true)]
    public class HtmlPublic
    {
        private readonly ChouWindow window;

        public HtmlPublic(ChouWindow window)
        {
            this.window = window;
        }

        public void Skip_CallBack()
        {
            window.Skip_CallBack();
        }

        public void Enter_CallBack()
        {
            window.Enter_CallBack();
        }
    }
}
