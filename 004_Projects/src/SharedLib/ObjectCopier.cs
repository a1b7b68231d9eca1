using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SharedLib
{
    /// <summary>
    /// Makes deep copies of serializable objects.
    /// </summary>
    public static class ObjectCopier
    {
        public static T Clone<T>(T source)
        {
            if (source == null)
                return default;

            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
