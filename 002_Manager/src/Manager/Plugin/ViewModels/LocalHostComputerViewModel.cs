/*
 * Host view model for the local machine side of file management; it always reports itself as
 * connected.
 */
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class LocalHostComputerViewModel : HostComputerViewModelBase
    {
        public override bool IsConnected
        {
            get
            {
                return true;
            }
        }
    }
}
