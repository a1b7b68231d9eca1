/*
 * Holds one host's deployment state for binding: a command for viewing the difference, the
 * IcyStructure difference itself, the deploy and fail states, and a checked flag for ICheckable.
 * Every setter goes through SetProperty. Nothing in the class assigns these values itself,
 * including the command.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using CyClone.Core;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostDeploymentViewModel : HostComputerViewModelBase, SharedLib.ICheckable
    {
        #region Commands

        private ICommand viewDifferenceCommand;
        public ICommand ViewDifferenceCommand
        {
            get { return viewDifferenceCommand; }
            set { SetProperty(ref viewDifferenceCommand, value); }
        }

        #endregion

        #region Difference

        private IcyStructure difference;
        public IcyStructure Difference
        {
            get { return difference; }
            set { SetProperty(ref difference, value); }
        }

        #endregion

        #region DeployState

        private HostDeployState deployState;
        public HostDeployState DeployState
        {
            get { return deployState; }
            set { SetProperty(ref deployState, value); }
        }

        #endregion

        #region FailState

        private HostDeployFailState failState;
        public HostDeployFailState FailState
        {
            get { return failState; }
            set { SetProperty(ref failState, value); }
        }

        #endregion

        #region IsChecked

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value); }
        }
        #endregion
    }
}
