using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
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

        /// <summary>
        /// Serializes the object with the binary formatter.
        /// </summary>
        public static byte[] Serialize(this object value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes an object that <see cref="Serialize"/> made.
        /// </summary>
        public static T DeSerialize<T>(this byte[] data)
        {
            using (var stream = new MemoryStream(data))
                return (T)new BinaryFormatter().Deserialize(stream);
        }
    }
}
