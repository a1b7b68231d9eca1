using System;
using IntegrationLib;

namespace Manager.ViewModels
{
    /// <summary>
    /// License key given as text.
    /// </summary>
    [Serializable]
    public class TextLicenseKey : IApplicationLicenseKey
    {
        public TextLicenseKey(string keyString)
        {
            KeyString = keyString;
        }

        /// <inheritdoc />
        public bool IsValid => !string.IsNullOrEmpty(KeyString);

        /// <inheritdoc />
        public string KeyString { get; }
    }
}
