using System;
using System.Text;

namespace CoreLib
{
    /// <summary>
    /// Byte array helpers.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Returns the bytes as a hex string, two digits a byte.
        /// </summary>
        public static string ToHex(this byte[] data, bool lowerCase)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            var format = lowerCase ? "x2" : "X2";
            var builder = new StringBuilder(data.Length * 2);
            foreach (var value in data)
            {
                builder.Append(value.ToString(format));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Compares the contents of two arrays through pointers, eight bytes at a time.
        /// </summary>
        public static unsafe bool UnSafeEquals(this byte[] first, byte[] second)
        {
            if (first == second)
                return true;
            if (first == null || second == null || first.Length != second.Length)
                return false;

            fixed (byte* left = first, right = second)
            {
                int i = 0;
                for (; i + sizeof(long) <= first.Length; i += sizeof(long))
                {
                    if (*(long*)(left + i) != *(long*)(right + i))
                        return false;
                }
                for (; i < first.Length; i++)
                {
                    if (left[i] != right[i])
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Throws when offset and count do not describe a range inside the buffer.
        /// </summary>
        public static void ThrowIfInvalid(this byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException(nameof(buffer));
            if (offset < 0)
                throw new ArgumentOutOfRangeException(nameof(offset));
            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));
            if (buffer.Length - offset < count)
                throw new ArgumentException("Offset and count exceed the buffer length.");
        }
    }
}
