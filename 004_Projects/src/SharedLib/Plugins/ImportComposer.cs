using System.ComponentModel.Composition.Hosting;

namespace SharedLib.Plugins
{
    /// <summary>
    /// Holds the composition container the program composes its parts with.
    /// </summary>
    public static class ImportComposer
    {
        /// <summary>
        /// Gets or sets the container; the program sets it at start.
        /// </summary>
        public static CompositionContainer Container { get; set; }
    }
}
