using System.ComponentModel.Composition;
using SharedLib.ViewModels;
using SharedLib.Configuration;

namespace Manager.ViewModels
{
    [Export]
    public class FinancialSettingsViewModel : ViewModel
    {
        private bool alwaysUseDeposits;

        /// <summary>
        /// Gets or sets the value indicating if deposits should always be used.
        /// </summary>
        public bool AlwaysUseDeposits
        {
            get { return alwaysUseDeposits; }
            set { SetProperty(ref alwaysUseDeposits, value); }
        }

        /// <summary>
        /// Gets the configuration from the UI.
        /// </summary>
        /// <returns></returns>
        public ManagerFinancialConfig GetFinancialConfig()
        {
            // A new config object is built on each call, so later UI changes do not alter one that
            // was already returned.
            return new ManagerFinancialConfig()
            {
                AlwaysUseDeposits = AlwaysUseDeposits
            };
        }

        /// <summary>
        /// Sets the financial settings based on the financial config.
        /// </summary>
        /// <param name="cfg"></param>
        public void SetFinancialConfig(ManagerFinancialConfig cfg)
        {
            // A null config leaves the current AlwaysUseDeposits value as it is instead of
            // resetting it to false.
            if (cfg == null)
                return;
            AlwaysUseDeposits = cfg.AlwaysUseDeposits;
        }
    }
}
