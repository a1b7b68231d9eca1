/*
 * A host computer view model whose user limit always reads as 1. Assignments still reach the base
 * class but never show in the getter.
 */
using System.ComponentModel.Composition;
using SharedLib;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(HostComputerViewModel))]
    public class HostComputerViewModel : HostComputerViewModelBase
    {


        public override int MaximumUsers
        {
            get
            {
                return 1;
            }
            set
            {
                base.MaximumUsers = value;
            }
        }
    }
}
