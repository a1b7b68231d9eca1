using System.IO;
using CoreLib;

namespace TransformLib
{
    /// <summary>
    /// Data transformations.
    /// </summary>
    public static class Transformation
    {
        /// <summary>
        /// Returns the MD5 hash of the whole stream content as a lower case hex string.
        /// </summary>
        public static string CalculateMD5(Stream stream)
        {
            return stream.CalculateMD5();
        }
    }
}
