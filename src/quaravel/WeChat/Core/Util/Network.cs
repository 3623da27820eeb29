using System.IO;
using System.Net;
using System.Text;

namespace quaravel.WeChat.Core.Util
{
    public static class Network
    {
        /// <summary>
        /// The text the address answers with, read in the given encoding.
        /// </summary>
        public static string GetUrlText(string url, Encoding encoding, int timeoutSeconds)
        {
            var request = WebRequest.Create(url);
            request.Timeout = timeoutSeconds * 1000;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
