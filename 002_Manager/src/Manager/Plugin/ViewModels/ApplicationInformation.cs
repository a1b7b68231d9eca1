/*
 * Lazily reads and caches facts about the assembly that contains this code: the assembly itself,
 * its version, and a build time taken from the file's last write time. ServiceVersionInformation
 * is a plain holder for a server and client ModuleInfo pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Manager.ViewModels
{
    public static class ApplicationInformation
    {
        private static Assembly executingAssembly;
        private static Version executingAssemblyVersion;
        private static DateTime? compileDate = null;

        public static Assembly ExecutingAssembly
        {
            get
            {
                if (executingAssembly == null)
                {
                    // GetExecutingAssembly returns the assembly holding this class, which need not
                    // be the program's entry assembly.
                    executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                }
                return executingAssembly;
            }
        }

        public static Version ExecutingAssemblyVersion
        {
            get
            {
                if (executingAssemblyVersion == null)
                {
                    // The version comes from the assembly name and is cached after the first read.
                    executingAssemblyVersion = ExecutingAssembly.GetName().Version;
                }
                return executingAssemblyVersion;
            }
        }

        public static DateTime CompileDate
        {
            get
            {
                if (!compileDate.HasValue)
                {
                    try
                    {
                        // The build time is the assembly file's last write time, so rewriting the
                        // file changes it.
                        compileDate = new FileInfo(ExecutingAssembly.Location).LastWriteTime;
                    }
                    catch
                    {
                        // The build date can't be determined.
                    }
                }
                // On failure the cache stays empty, so the next read tries again, and this call
                // returns default(DateTime), whose year is 1.
                return compileDate.GetValueOrDefault();
            }
        }

        private static DateTime RetrieveLinkerTimestamp(string filePath)
        {
            const int PeHeaderOffset = 60;
            const int LinkerTimestampOffset = 8;
            var buffer = new byte[2048];
            FileStream stream = null;
            try
            {
                stream = new FileStream(filePath, System.IO.FileMode.Open, FileAccess.Read);
                stream.Read(buffer, 0, 2048);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            var linkTimeStampOffset = BitConverter.ToInt32(buffer, PeHeaderOffset) + LinkerTimestampOffset;
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(BitConverter.ToInt32(buffer, linkTimeStampOffset));
            return result.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(result).Hours);
        }
    }

    public class ServiceVersionInformation
    {
        public ServerService.ModuleInfo ServerVersion
        {
            get;
            set;
        }

        public ServerService.ModuleInfo ClientVersion
        {
            get;
            set;
        }
    }
}
