using System.Windows;

namespace Manager.Modules
{
    /// <summary>
    /// Module listed in the shell's module list; its main view fills the main area while it is current.
    /// </summary>
    public interface IManagerPlugableModule : ISwitchinModule<IManagerPlugableModule>
    {
        /// <summary>
        /// Gets the view shown in the side area while the module is current.
        /// </summary>
        FrameworkElement SideView { get; }

        /// <summary>
        /// Gets the view shown in the main area while the module is current.
        /// </summary>
        FrameworkElement MainView { get; }

        /// <summary>
        /// Gets a value indicating whether the configuration hides the module.
        /// </summary>
        bool IsHidden { get; }

        /// <summary>
        /// Initializes the module once, before it is first shown.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Starts the module when it becomes current.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the module when it stops being current.
        /// </summary>
        void Stop();
    }
}
