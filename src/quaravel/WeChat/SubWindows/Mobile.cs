/*
 * One phone number or number segment with its province, city and carrier, as read from the
 * t_telnum table or built from it.
 */
namespace quaravel.WeChat.SubWindows
{
    public class Mobile
    {
        public string Num { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Telecom { get; set; }
    }
}
