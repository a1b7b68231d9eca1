namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model holding items to select from.
    /// </summary>
    public interface ISelectViewModelBase
    {
        /// <summary>
        /// Gets a value indicating whether the view model or its items were modified.
        /// </summary>
        bool HasModifications { get; }

        /// <summary>
        /// Gets a value indicating whether the view model and its items are valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Takes the current state as unmodified.
        /// </summary>
        void ResetModifications();
    }
}
