namespace Manager.Modules
{
    /// <summary>
    /// Module shown in the shell's side area.
    /// </summary>
    public interface IManagerSideModule : ISwitchinModule<IManagerSideModule>
    {
        /// <summary>
        /// Gets the view of the module.
        /// </summary>
        object View { get; }

        /// <summary>
        /// Initializes the module once, before it is first shown.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Starts the module.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the module.
        /// </summary>
        void Stop();
    }
}
