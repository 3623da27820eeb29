// Stand-in of the map service's place suggestions (GET /place/v2/suggestion), which the place page
// asks as the user types. It is a plain stand-in, not a map service: it answers from the small list
// of places below, those whose name, city or district contains the query. The program reaches it
// through an HTTP proxy setting that points at this machine, so the page's address stays as it is.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace MapSuggestion
{
    internal static class Program
    {
        private static readonly Place[] Places =
        {
            new Place("天河城", "广州市", "天河区"),
            new Place("天河体育中心", "广州市", "天河区"),
            new Place("北京路步行街", "广州市", "越秀区"),
            new Place("深圳湾公园", "深圳市", "南山区"),
            new Place("华强北", "深圳市", "福田区"),
            new Place("东方明珠", "上海市", "浦东新区"),
            new Place("外滩", "上海市", "黄浦区"),
            new Place("北京市", "北京市", ""),
        };

        private static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8790";
            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Console.WriteLine("Place suggestions on port " + port + "; end the program to stop.");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("error: " + e.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            using (response)
            {
                if (context.Request.HttpMethod != "GET" || context.Request.Url.AbsolutePath != "/place/v2/suggestion")
                {
                    response.StatusCode = 404;
                    return;
                }

                string query = HttpUtility.ParseQueryString(context.Request.Url.Query, Encoding.UTF8)["query"] ?? "";
                var result = Places.Where(p => p.name.Contains(query) || p.city.Contains(query) || p.district.Contains(query));
                string json = new JavaScriptSerializer().Serialize(new { status = 0, message = "ok", result });
                byte[] body = Encoding.UTF8.GetBytes(json);
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        /// <summary>
        /// Field names are the JSON keys the page reads.
        /// </summary>
        private class Place
        {
            public string name { get; }
            public string city { get; }
            public string district { get; }

            public Place(string name, string city, string district)
            {
                this.name = name;
                this.city = city;
                this.district = district;
            }
        }
    }
}
