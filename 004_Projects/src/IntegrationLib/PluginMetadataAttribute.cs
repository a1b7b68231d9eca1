using System;
using System.ComponentModel.Composition;

namespace IntegrationLib
{
    /// <summary>
    /// Describes a plugin part; its properties become the metadata of the part's exports.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PluginMetadataAttribute : Attribute
    {
        public PluginMetadataAttribute()
        {
        }

        public PluginMetadataAttribute(string name, string version, string description = null)
        {
            Name = name;
            Version = version;
            Description = description;
        }

        /// <summary>
        /// Gets or sets the name (a localization key).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the description (a localization key).
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the name of the icon resource.
        /// </summary>
        public string IconResource { get; set; }
    }
}
