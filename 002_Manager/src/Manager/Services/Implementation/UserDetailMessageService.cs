using System.ComponentModel.Composition;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SharedLib;

namespace Manager.Services
{
    /// <summary>
    /// A service for displaying user detail profile windows
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IUserDetailDialogMessageService))]
    [Export]
    public class UserDetailMessageService :ManagerMetroMessageServiceBase , IUserDetailDialogMessageService
    {
        /// <summary>
        /// Called after all MEF imports are exported 
        /// </summary>
        public override void OnImportsSatisfied()
        {
            // This only delegates. The Shared policy makes both exported contracts resolve to one
            // instance.
            base.OnImportsSatisfied();
        }
    }
}
