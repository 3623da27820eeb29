using System;

namespace quaravel.WeChat.Core.Util
{
    public static class ExRandom
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// A number from 0 up to, not including, max.
        /// </summary>
        public static int Next(int max)
        {
            lock (random)
            {
                return random.Next(max);
            }
        }
    }
}
