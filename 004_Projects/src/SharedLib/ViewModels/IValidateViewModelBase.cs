namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model that validates its properties.
    /// </summary>
    public interface IValidateViewModelBase
    {
        /// <summary>
        /// Validates every property.
        /// </summary>
        /// <returns>True when valid.</returns>
        bool Validate();
    }
}
