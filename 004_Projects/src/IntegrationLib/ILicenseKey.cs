namespace IntegrationLib
{
    /// <summary>
    /// Reserved license key.
    /// </summary>
    public interface ILicenseKey
    {
        /// <summary>
        /// Gets the key identifier.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        IApplicationLicenseKey Key { get; }

        /// <summary>
        /// Gets the name of the license profile.
        /// </summary>
        string LicenseProfileName { get; }
    }
}
