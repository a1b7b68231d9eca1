using System.ComponentModel.Composition;
using System.Windows;
using IntegrationLib;
using SharedLib.Plugins;

namespace Manager.ViewModels
{
    /// <summary>
    /// License manager that asks for the key as text.
    /// </summary>
    [Export(typeof(ILicenseManagerPlugin))]
    public class TextLicenseManager : ILicenseManagerPlugin
    {
        /// <inheritdoc />
        public IApplicationLicenseKey GetLicense(LicenseProfile profile, ref bool cancel, Window owner)
        {
            return EditLicense(null, profile, ref cancel, owner);
        }

        /// <inheritdoc />
        public IApplicationLicenseKey EditLicense(IApplicationLicenseKey key, LicenseProfile profile, ref bool cancel, Window owner)
        {
            var dialog = ImportComposer.Container.GetExportedValue<RenameViewModel>();
            if (key != null)
                dialog.Name = key.KeyString;

            cancel = dialog.ShowDialog() != true;
            return cancel ? null : new TextLicenseKey(dialog.Name);
        }
    }
}
