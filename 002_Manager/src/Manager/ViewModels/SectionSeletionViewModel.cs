/*
 * Tree node for choosing a configuration section. It carries the section and an icon resource
 * name, and it starts expanded. Section and IconResource are excluded from modification tracking.
 */
namespace Manager.ViewModels
{
    #region Using directives

    using SharedLib;
    using SharedLib.ViewModels;

    #endregion

    public class SectionSeletionViewModel : TreeItemViewModel
    {
        private string iconResource;

        /// <summary>
        /// Passes a null header to the main constructor.
        /// </summary>
        public SectionSeletionViewModel(ConfigurationSection section, bool initiallySelected = false)
            : this(null, section, initiallySelected)
        {
        }

        public SectionSeletionViewModel(string header, ConfigurationSection section, bool initiallySelected = false)
            : base(header, initiallySelected)
        {
            this.Section = section; this.IsExpanded = true;
        }
        
        [IgnorePropertyModification]
        public ConfigurationSection Section { get; protected set; }

        [IgnorePropertyModification]
        public string IconResource { get { return this.iconResource; } internal set { this.SetProperty(ref this.iconResource, value); } }
    }
}
