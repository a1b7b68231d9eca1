using System.Windows;

namespace IntegrationLib
{
    /// <summary>
    /// Plugin that creates and edits application license keys.
    /// </summary>
    public interface ILicenseManagerPlugin
    {
        /// <summary>
        /// Asks for a new license key.
        /// </summary>
        /// <param name="profile">License profile.</param>
        /// <param name="cancel">Set to true when the user cancelled.</param>
        /// <param name="owner">Owner window of the plugin's user interface.</param>
        IApplicationLicenseKey GetLicense(LicenseProfile profile, ref bool cancel, Window owner);

        /// <summary>
        /// Edits an existing license key.
        /// </summary>
        /// <param name="key">Key to edit.</param>
        /// <param name="profile">License profile.</param>
        /// <param name="cancel">Set to true when the user cancelled.</param>
        /// <param name="owner">Owner window of the plugin's user interface.</param>
        IApplicationLicenseKey EditLicense(IApplicationLicenseKey key, LicenseProfile profile, ref bool cancel, Window owner);
    }
}
