// Stand-in of the user-centre SDK that the program signs in with and asks whether a device or a
// user has followed the WeChat account. A sign-in and subscription service is not rebuilt: this
// stand-in never confirms a subscription, computes the device code from this machine, and signs
// the user out locally.
using SolbeRiaLibrary.APISdk.Model.UCenterOutput;
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolbeRiaLibrary.APISdk.Model.UCenterOutput
{
    public class OutputForWeiXinSubcribeStatu
    {
        /// <summary>
        /// 1: followed.
        /// </summary>
        public int SubScribeStatus { get; set; }
    }
}

namespace SolbeRiaLibrary.APISdk.ServiceAPI
{
    public static class WeiXinAPIUtil
    {
        /// <summary>
        /// The stand-in has no service to ask: the device is never confirmed.
        /// </summary>
        public static OutputForWeiXinSubcribeStatu GetDeviceWeiXinSubscribeStatus()
        {
            return new OutputForWeiXinSubcribeStatu { SubScribeStatus = 0 };
        }

        /// <summary>
        /// The stand-in has no service to ask: the user is never confirmed.
        /// </summary>
        public static OutputForWeiXinSubcribeStatu GetUserWeiXinSubscribeStatus(string userName)
        {
            return new OutputForWeiXinSubcribeStatu { SubScribeStatus = 0 };
        }
    }

    /// <summary>
    /// The signed-in user.
    /// </summary>
    public class SolbeRiaUser
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string LoginUID { get; set; }

        /// <summary>
        /// Signs the user out.
        /// </summary>
        public void Out(string userName, string password, string softid, string loginUID)
        {
            UserName = null;
            Password = null;
            LoginUID = null;
        }
    }
}

namespace SolbeRiaLibrary.APISdk.Utils
{
    public static class HardDeviceUtils
    {
        /// <summary>
        /// A code of this machine: a hash of its name, user, processor count and system.
        /// </summary>
        public static string GetDeviceCode()
        {
            string machine = string.Join("|", Environment.MachineName, Environment.UserName, Environment.ProcessorCount, Environment.OSVersion.VersionString);
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", "").Substring(0, 16);
            }
        }
    }
}
