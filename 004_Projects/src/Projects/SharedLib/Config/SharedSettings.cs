using CyClone.Core;
using SharedLib.Management;
using SharedLib.Plugins;
using SharedLib.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Responsible for preserving collections of settings.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SharedSettings : PropertyChangedNotificator
    {
        [NonSerialized] private string sFilePath;
        #region Members

        [NonSerialized]
        private bool firstRun = true;

        private long mlongKeepAliveTimeout;

        private bool mboolEnableKeepAlive;

        private long mlongKeepAlivePeroid;

        #region Collections

        protected ObservableCollection<Variable> variables;


        protected ObservableCollection<PluginConfiguration> plugins;
        protected ObservableCollection<ITask> tasks;
        protected ObservableCollection<IMappingsConfiguration> mappings;
        protected IntegrationSettings integrationSettings;
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public virtual string FilePath
        {
            get => sFilePath;
            set
            {
                sFilePath = value;
                RaisePropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Gets or sets whether this is the first time the settings have been created.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public bool FirstRun
        {
            get => firstRun;
            set
            {
                firstRun = value;
                RaisePropertyChanged("FirstRun");
            }
        }

        /// <summary>
        /// Gets or sets all the managemnt variables.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public virtual ObservableCollection<Variable> Variables
        {
            get
            {
                if (variables == null)
                    variables = new ObservableCollection<Variable>();
                return variables;
            }
            set
            {
                variables = value;
                RaisePropertyChanged("Variables");
            }
        }

        /// <summary>
        /// Gets or sets the plugins configurations.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public virtual ObservableCollection<PluginConfiguration> Plugins
        {
            get
            {
                if (plugins == null)
                    plugins = new ObservableCollection<PluginConfiguration>();
                return plugins;
            }
            set
            {
                plugins = value;
                RaisePropertyChanged("Plugins");
            }
        }

        /// <summary>
        /// Gets or sets the tasks.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public virtual ObservableCollection<ITask> Tasks
        {
            get
            {
                if (tasks == null)
                    tasks = new ObservableCollection<ITask>();
                return tasks;
            }
            set
            {
                tasks = value;
                RaisePropertyChanged("Tasks");
            }
        }

        /// <summary>
        /// Gets or sets the external user mappings.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public virtual ObservableCollection<IMappingsConfiguration> Mappings
        {
            get
            {
                if (mappings == null)
                    mappings = new ObservableCollection<IMappingsConfiguration>();
                return mappings;
            }
            set
            {
                mappings = value;
                RaisePropertyChanged("Mappings");
            }
        }

        /// <summary>
        /// Gets or sets the integration settings.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        [Obsolete]
        public virtual IntegrationSettings Integration
        {
            get
            {
                if (integrationSettings == null)
                    integrationSettings = new IntegrationSettings();
                return integrationSettings;
            }
            set
            {
                integrationSettings = value;
                RaisePropertyChanged("Integration");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns all distinct plugin configuraitons identified by the specified plugin configuration type.
        /// </summary>
        /// <param name="dllFileName">The type of the plugin configuration.</param>
        /// <returns>Returns all distinct plugin configurations identified by the specified plugin configuration type.</returns>
        [Obsolete]
        public IEnumerable<IPluginConfiguration> GetPluginConfigurations(string dllFileName)
        {
            if (string.IsNullOrWhiteSpace(dllFileName))
                throw new ArgumentException("File name may not be null or empty", "DllFileName");

            return Plugins.Where(cfg => string.Compare(cfg.FileName, dllFileName, true) == 0);
        }

        #endregion
        #region Network Properties

        /// <summary>
        /// Gets or sets the millisecond timeout for the keep alive.
        /// </summary>
        [DefaultValue(1000)]
        [DataMember]
        [Category("Network")]
        public virtual long KeepAliveTimeout
        {
            get => mlongKeepAliveTimeout;
            set
            {
                mlongKeepAliveTimeout = value;
                RaisePropertyChanged("KeepAliveTimeout");
            }
        }



        /// <summary>
        /// Gets or sets whether to use keep alive.
        /// </summary>
        [DefaultValue(true)]
        [DataMember]
        [Category("Network")]
        public virtual bool EnableKeepAlive
        {
            get => mboolEnableKeepAlive;
            set
            {
                mboolEnableKeepAlive = value;
                RaisePropertyChanged("EnableKeepAlive");
            }
        }

        /// <summary>
        /// Gets or sets the millisecond period after which the keep alive should be reset.
        /// </summary>
        [DefaultValue(1000)]
        [DataMember]
        [Category("Network")]
        public virtual long KeepAlivePeriod
        {
            get => mlongKeepAlivePeroid;
            set
            {
                mlongKeepAlivePeroid = value;
                RaisePropertyChanged("KeepAlivePeriod");
            }
        }
        #endregion

        #region General

        /// <summary>
        /// Gets or sets the language to use.
        /// </summary>
        [DefaultValue("English")]
        [DataMember]
        [Category("Shell")]
        [Obsolete]
        public string Language
        {
            get => language;
            set
            {
                language = value;
                RaisePropertyChanged("Language");
            }
        }

        [OptionalField(VersionAdded = 2)]
        protected string language;

        #endregion

        #region Methods
        [OnDeserializing]
        private void OnDeserializing(StreamingContext sc)
        {
            Language = "English";
        }


        /// <summary>
        ///  Saves the settings to the set file path.
        /// </summary>
        public virtual void SaveSettings()
        {
            if (FilePath == null)
                throw new ArgumentException("Settings file path not specified", "FilePath");

            FirstRun = false;

            string dirPath = Path.GetDirectoryName(FilePath);
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);

            IFormatter formatter = new BinaryFormatter();
            using (FileStream fs = new FileStream(sFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            { formatter.Serialize(fs, this); }
        }

        /// <summary>
        ///   Returns whether the input string is a valid IP Address.
        /// </summary>
        /// <param name="strIP">Input String</param>
        /// <returns> BOOLEAN </returns>
        public bool IsValidIPAddress(string strIP)
        {
            if (strIP == null)
                return false;
            string strRegex = @"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$";
            return MatchString(strIP, strRegex);
        }

        /// <summary>
        /// Matches the specified string against the specified regex expression.
        /// </summary>
        /// <param name="str">Input String</param>
        /// <param name="regexstr">Regex Expression</param>
        /// <returns> BOOLEAN </returns>
        private bool MatchString(string str, string regexstr)
        {
            str = str.Trim();
            Regex isvalid = new Regex(regexstr);
            return isvalid.IsMatch(str);
        }

        /// <summary>
        /// Sets the specidified property to the specified value.
        /// </summary>
        /// <param name="name">The name of the propert to set.</param>
        /// <param name="value">The value tto set to the property.</param>
        /// <param name="notify">Whether or not to notify the application of the update.</param>
        public void Set(string name, string value, bool notify = false)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Invalid property name sepecified", "Name");

            PropertyInfo prop = GetType().GetProperty(name);
            if (prop != null)
            {
                if (typeof(Enum).IsAssignableFrom(prop.PropertyType))
                {
                    object val = Enum.Parse(prop.PropertyType, value);
                    prop.SetValue(this, val, null);
                }
                else
                {
                    object val = Convert.ChangeType(value, prop.PropertyType);
                    prop.SetValue(this, val, null);
                }
                if (notify)
                    RaisePropertyChanged(name);
            }
        }

        /// <summary>
        /// Sets the specidified property to the specified value.
        /// </summary>
        /// <param name="name">The name of the propert to set.</param>
        /// <param name="value">The value tto set to the property.</param>
        /// <param name="notify">Whether or not to notify the application of the update.</param>
        public void Set(string name, object value, bool notify = false)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Invalid property name sepecified", "Name");

            PropertyInfo prop = GetType().GetProperty(name);
            if (prop != null)
            {
                if (typeof(Enum).IsAssignableFrom(prop.PropertyType))
                {
                    object val = Enum.Parse(prop.PropertyType, value.ToString());
                    prop.SetValue(this, val, null);
                }
                else
                {
                    object val = Convert.ChangeType(value, prop.PropertyType);
                    prop.SetValue(this, val, null);
                }
                if (notify)
                    RaisePropertyChanged(name);
            }
        }

        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <typeparam name="T">The type of object to expect.</typeparam>
        /// <param name="propertyName">The name of the property to locate the value of.</param>
        /// <returns>Returns the value of the specified property.</returns>
        public T Get<T>(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentException("Invalid property name sepecified", "PropertyName");

            PropertyInfo prop = GetType().GetProperty(propertyName);
            if (prop != null)
                return (T)prop.GetValue(this, null);
            else
                throw new ArgumentException(propertyName, "Specified property not found");
        }

        /// <summary>
        /// Returns a deserialized object from the specified file.
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize.</typeparam>
        /// <param name="fileName">The file from which to deserialize the settings object.</param>
        /// <returns></returns>
        public static T FromFile<T>(string fileName) where T : SharedSettings
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("Settings file path not specified");
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Settings file not found.", fileName);

            BinaryFormatter formatter = new BinaryFormatter { Binder = new AllowedTypesBinder() };
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                T retVal = (T)formatter.Deserialize(fs);
                retVal.FilePath = fileName;
                return retVal;
            }
        }

        #endregion
    }
}
