using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CyClone.Core;
using SharedLib.ViewModels;

namespace SharedLib.Deployment
{
    /// <summary>
    /// The directories and files a deployment includes and excludes, as wildcard lists separated by ';'.
    /// An entry passes when the include list is empty or names it, and the exclude list does not.
    /// </summary>
    [Serializable]
    public class FileList
    {
        public string IncludeDirectories { get; set; }

        public string ExcludeDirectories { get; set; }

        public string IncludeFiles { get; set; }

        public string ExcludeFiles { get; set; }

        /// <summary>
        /// Gets the filter of the directories.
        /// </summary>
        public Predicate<IcyFileSystemInfo> DirectoryFilter
        {
            get
            {
                string include = IncludeDirectories, exclude = ExcludeDirectories;
                return entry => Pass(entry, include, exclude);
            }
        }

        /// <summary>
        /// Gets the filter of the files.
        /// </summary>
        public Predicate<IcyFileSystemInfo> FileFilter
        {
            get
            {
                string include = IncludeFiles, exclude = ExcludeFiles;
                return entry => Pass(entry, include, exclude);
            }
        }

        /// <summary>
        /// Makes a copy of the list.
        /// </summary>
        public static FileList FromFileList(FileList source)
        {
            return new FileList
            {
                IncludeDirectories = source?.IncludeDirectories,
                ExcludeDirectories = source?.ExcludeDirectories,
                IncludeFiles = source?.IncludeFiles,
                ExcludeFiles = source?.ExcludeFiles
            };
        }

        private static bool Pass(IcyFileSystemInfo entry, string include, string exclude)
        {
            var name = Path.GetFileName(entry.FullName.TrimEnd('\\', '/'));
            return (string.IsNullOrWhiteSpace(include) || Matches(name, include)) && !Matches(name, exclude);
        }

        private static bool Matches(string name, string patterns)
        {
            return !string.IsNullOrWhiteSpace(patterns) && patterns
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(pattern => new Wildcard(pattern.Trim(), RegexOptions.IgnoreCase).IsMatch(name));
        }
    }
}
