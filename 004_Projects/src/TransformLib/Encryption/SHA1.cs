using System;
using System.Text;

namespace TransformLib.Encryption
{
    /// <summary>
    /// SHA1 hashing.
    /// </summary>
    public static class SHA1
    {
        /// <summary>
        /// Returns the Base64 encoded SHA1 hash of the UTF-8 bytes of the string.
        /// </summary>
        public static string EncodeStringToBase64(string value)
        {
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(value)));
            }
        }
    }
}
