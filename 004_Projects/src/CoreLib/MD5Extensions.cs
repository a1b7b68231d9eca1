using System.IO;
using System.Security.Cryptography;

namespace CoreLib
{
    /// <summary>
    /// MD5 hashes as lower case hex strings.
    /// </summary>
    public static class MD5Extensions
    {
        /// <summary>
        /// Returns the MD5 hash of the data.
        /// </summary>
        public static string CalculateMD5(this byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(data).ToHex(true);
            }
        }

        /// <summary>
        /// Returns the MD5 hash of the whole stream content; the stream position is kept.
        /// </summary>
        public static string CalculateMD5(this Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                var position = stream.Position;
                stream.Position = 0;
                var hash = md5.ComputeHash(stream);
                stream.Position = position;
                return hash.ToHex(true);
            }
        }
    }
}
