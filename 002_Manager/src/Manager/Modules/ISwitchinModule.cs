namespace Manager.Modules
{
    /// <summary>
    /// Module told when the shell switches to it and away from it.
    /// </summary>
    /// <typeparam name="T">Type of the modules switched between.</typeparam>
    public interface ISwitchinModule<T>
    {
        /// <summary>
        /// Called before the module becomes current.
        /// </summary>
        /// <param name="previous">The module that was current, or null.</param>
        void OnSwitchingIn(T previous);

        /// <summary>
        /// Called before the module stops being current.
        /// </summary>
        /// <param name="current">The module that becomes current.</param>
        void OnSwitchingOut(T current);
    }
}
