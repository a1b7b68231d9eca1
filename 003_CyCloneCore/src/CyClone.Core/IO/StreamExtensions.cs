using ICSharpCode.SharpZipLib.Checksum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using TransformLib;
using CoreLib;
using CyClone.Core;

namespace CyClone.Streams
{
    public static class StreamExtensions
    {
        /// <exception cref="NotSupportedException"></exception>
        public static string GetMD5Hash(this Stream self, long offset, int length, bool restoreOffset = true)
        {
            string result;
            if (self is FileStream)
            {
                var fs = (FileStream)self;
                // if its already on correct position skip seeking
                var oldPosition = fs.Position;
                if (oldPosition != offset)
                {
                    fs.Seek(offset, SeekOrigin.Begin);
                }
                var buffer = new byte[length];
                fs.Read(buffer, 0, length);
                if (restoreOffset)
                {
                    fs.Seek(oldPosition, SeekOrigin.Begin);
                }
                result = buffer.CalculateMD5();
            }
            else if (self is cyRemoteFileStream)
            {
                result = ((cyRemoteFileStream)self).GetMD5Hash(offset, length);
            }
            else
            {
                throw new NotSupportedException("Specified stream type is not supported.");
            }
            return result;
        }
        /// <exception cref="NotSupportedException"></exception>
        public static string GetMD5Hash(this Stream self)
        {
            if (self is FileStream)
            {
                return ((FileStream)self).CalculateMD5();
            }
            else if (self is cyRemoteFileStream)
            {
                return ((cyRemoteFileStream)self).GetMD5Hash();
            }
            else
            {
                throw new NotSupportedException("Specified stream type is not supported.");
            }
        }
        /// <summary>
        /// Calculates hash for each block on given file.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static SortedList<long, byte[]> GetHashTable(IcyFileInfo fileInfo, int hashBlockSize, HashType hashType, CancellationToken cToken)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException(nameof(fileInfo));
            }

            using (var stream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read, hashBlockSize, FileOptions.SequentialScan))
            {
                return GetHashTable(stream, hashBlockSize, hashType, cToken);
            }
        }
        /// <summary>
        /// Calculates hash for each block on given stream position will be set to 0
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="NotSupportedException"></exception>
        public static SortedList<long, byte[]> GetHashTable(this Stream stream, int hashBlockSize, HashType hashType, CancellationToken cToken = default)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            IChecksum checksum = null;
            MD5CryptoServiceProvider md5 = null;

            switch (hashType)
            {
                case HashType.Adler32:
                    {
                        checksum = new Adler32();
                        break;
                    }
                case HashType.Crc32:
                    {
                        checksum = new Crc32();
                        break;
                    }
                case HashType.MD5:
                    {
                        md5 = new MD5CryptoServiceProvider();
                        break;
                    }
                default:
                    throw new NotSupportedException();
            }

            stream.Seek(0, SeekOrigin.Begin);

            var hashTable = new SortedList<long, byte[]>();
            var buffer = new byte[hashBlockSize];

            int bytesRead;
            long offset = 0;

            while ((bytesRead = ReadExact(stream, buffer, hashBlockSize, cToken)) > 0)
            {
                cToken.ThrowIfCancellationRequested();

                byte[] hash;

                switch (hashType)
                {
                    case HashType.Adler32:
                    case HashType.Crc32:
                        {
                            checksum.Reset();
                            for (var i = 0; i < bytesRead; i++) checksum.Update(buffer[i]);

                            hash = BitConverter.GetBytes(checksum.Value);
                            break;
                        }
                    case HashType.MD5:
                        {
                            hash = md5.ComputeHash(buffer, 0, bytesRead);
                            break;
                        }
                    default:
                        throw new NotSupportedException();
                }
                hashTable.Add(offset, hash);

                offset += bytesRead;
            }
            return hashTable;
        }
        /// <summary>
        /// Reads given amount of bytes into specified buffer starting at offset zero until reads amount of bytes or end of the stream.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static int ReadExact(this Stream stream, byte[] buffer, int amount, CancellationToken cToken)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            int bytesRead;
            var bytesTotal = amount;
            var totalBytesRead = 0;

            while ((bytesRead = stream.Read(buffer, totalBytesRead, bytesTotal)) > 0)
            {
                cToken.ThrowIfCancellationRequested();

                totalBytesRead += bytesRead;
                bytesTotal -= bytesRead;

                if (totalBytesRead == amount)
                {
                    break;// found needed amount of bytes.
                }
            }
            return totalBytesRead;
        }
        /// <summary>
        /// Compares two hash tables and returns list of mismatches from source table
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static SortedList<long, byte[]> CompareHashTable(SortedList<long, byte[]> source, SortedList<long, byte[]> destination, CancellationToken cToken)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            var changeMap = new SortedList<long, byte[]>();

            foreach (var offset in source.Keys)
            {
                cToken.ThrowIfCancellationRequested();

                if (destination.ContainsKey(offset))
                {
                    var sourceHash = source[offset];
                    var destinationHash = destination[offset];

                    var hashesEqual = sourceHash.UnSafeEquals(destinationHash);

                    if (!hashesEqual)
                    {
                        changeMap.Add(offset, source[offset]);
                    }
                }
                else
                {
                    changeMap.Add(offset, source[offset]);
                }
            }

            return changeMap;
        }
        /// <summary>
        /// Calculates stream hash by using specified algorithm.
        /// </summary>
        public static byte[] CalculateHash(this Stream self, HashAlgorithm algorithm, int bufferSize, CancellationToken cToken)
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            var buffer = new byte[bufferSize];
            int readAmount;
            while ((readAmount = self.Read(buffer, 0, bufferSize)) > 0)
            {
                cToken.ThrowIfCancellationRequested();

                algorithm.TransformBlock(buffer, 0, readAmount, buffer, 0);
            }

            algorithm.TransformFinalBlock(buffer, 0, readAmount);

            return algorithm.Hash;
        }
        public static Task<byte[]> CalculateHashAsync(this Stream self, HashAlgorithm algorithm, int bufferSize, CancellationToken cToken)
        {
            return Task.Factory.StartNew(() =>
            {
                return self.CalculateHash(algorithm, bufferSize, cToken);
            });
        }
    }
}
