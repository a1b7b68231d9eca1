using System.Security.Cryptography;
using System.Text;

namespace SharedLib
{
    /// <summary>
    /// Makes random keys of letters and digits.
    /// </summary>
    public static class KeyGenerator
    {
        private const string CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";

        public static string GetUniqueKey(int size)
        {
            var data = new byte[size];
            using (var crypto = new RNGCryptoServiceProvider())
            {
                crypto.GetBytes(data);
            }

            var result = new StringBuilder(size);
            foreach (byte b in data)
            {
                result.Append(CHARS[b % CHARS.Length]);
            }

            return result.ToString();
        }
    }
}
