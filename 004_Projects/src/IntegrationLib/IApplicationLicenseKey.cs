namespace IntegrationLib
{
    /// <summary>
    /// License key of an application.
    /// </summary>
    public interface IApplicationLicenseKey
    {
        /// <summary>
        /// Gets a value indicating whether the key is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets the key as text.
        /// </summary>
        string KeyString { get; }
    }
}
