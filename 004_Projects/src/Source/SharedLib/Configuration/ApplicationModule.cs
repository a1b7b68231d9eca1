/*
 * Describes the running process as a module record holding its executable path, the entry
 * assembly's version and a module kind derived from the executable name. The static fields read
 * these once per process, when the type is first used. The bool constructor copies them in through
 * GetInfo, while the parameterless one leaves every field at its default. Each property raises a
 * change notification when set and is serialized as a data member.
 */
#region using

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

#endregion

namespace SharedLib.Configuration
{
    [Serializable]
    [DataContract]
    public class ApplicationModule : PropertyChangedNotificator, IApplicationModule
    {
        #region Static

        private static readonly string PROCESS_FULL_FILE_NAME = Process.GetCurrentProcess().MainModule.FileName;

        /// <summary>
        /// Lowercased so that GetInfo's comparisons ignore case; for example, a process started as
        /// "Manager.exe" yields "manager".
        /// </summary>
        private static readonly string PROCESS_FILE_NAME_WITHOUT_EXTENSION = Path.GetFileNameWithoutExtension(PROCESS_FULL_FILE_NAME).ToLower();

        private static readonly string ASSEMBLY_VERSION = Assembly.GetEntryAssembly().GetName().Version.ToString();

        #endregion

        #region Private members

        private string version;

        private string filename;

        private ModuleEnum moduleType;

        #endregion

        #region .ctor

        /// <summary>
        /// Passing false produces the same empty instance as the parameterless constructor.
        /// </summary>
        public ApplicationModule(bool getinfo)
        {
            if (getinfo)
            {
                GetInfo();
            }
        }

        public ApplicationModule()
        {

        }

        #endregion

        #region Properties

        [DataMember]
        public ModuleEnum ModuleType
        {
            get { return moduleType; }
            set
            {
                moduleType = value;
                RaisePropertyChanged("ModuleType");
            }
        }

        [DataMember]
        public string ModuleVersion
        {
            get { return version; }
            set
            {
                version = value;
                RaisePropertyChanged("ModuleVersion");
            }
        }

        [DataMember]
        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
                RaisePropertyChanged("FileName");
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Maps the process name to a module kind by exact match against fixed names, so any other
        /// name becomes Unknown.
        /// </summary>
        private void GetInfo()
        {
            if (PROCESS_FILE_NAME_WITHOUT_EXTENSION == "gizmoclient")
            {
                ModuleType = ModuleEnum.Client;
            }
            else if (PROCESS_FILE_NAME_WITHOUT_EXTENSION == "serverservice" || PROCESS_FILE_NAME_WITHOUT_EXTENSION == "gizmoservice")
            {
                ModuleType = ModuleEnum.Service;
            }
            else if (PROCESS_FILE_NAME_WITHOUT_EXTENSION == "manager")
            {
                ModuleType = ModuleEnum.Manager;
            }
            else
            {
                ModuleType = ModuleEnum.Unknown;
            }
            // Writes the backing fields directly, so unlike ModuleType no PropertyChanged is
            // raised for the version or the file name.
            version = ASSEMBLY_VERSION;
            this.filename = PROCESS_FULL_FILE_NAME;
        }

        #endregion

        #region Debug

        public override string ToString()
        {
            // Null strings concatenate as empty, so a default instance gives ";;" followed by the
            // enum's default name.
            return this.FileName + ";" + this.ModuleVersion + ";" + this.ModuleType.ToString();
        }

        #endregion

    }
}
