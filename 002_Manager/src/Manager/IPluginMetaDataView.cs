using System.ComponentModel;

namespace Manager
{
    /// <summary>
    /// Metadata the shell imports its modules with.
    /// </summary>
    public interface IPluginMetaDataView
    {
        /// <summary>
        /// Gets the position of the module in the module list.
        /// </summary>
        [DefaultValue(0)]
        int DisplayOrder { get; }

        /// <summary>
        /// Gets the resource key of the module's name.
        /// </summary>
        [DefaultValue(null)]
        string Name { get; }
    }
}
