using Manager.Services;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents the view model class for client's task edit view.
    /// </summary>
    public class ClientTaskEditViewModel : ItemsListViewModelBaseOfType<ClientTaskEditViewModelProxy, SharedLib.Views.IView>
    {
        /// <summary>
        /// Creates a new instance of <see cref="ClientTaskEditViewModel"/> class.
        /// </summary>
        /// <param name="parent">Parent view model for which this instance is created.</param>
        /// <param name="activation">Activation type for this instance.</param>
        public ClientTaskEditViewModel(TasksViewModel parent, SharedLib.ClientTaskActivationType activation) : base(null)
        {
            // Checked first because the constructor subscribes to the parent and the add command
            // reads the parent's selection.
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));
            IsUpdatingItemOrder = true;
            IsTrackingModifications = true;
            Activation = activation;
            Parent = parent;
            
            parent.SelectedChanged += parent_SelectedChanged;
        }
        /// <summary>
        /// Gets a value that represents parent view model for which this instance is created.
        /// </summary>
        TasksViewModel Parent { get; set; }
        /// <summary>
        /// Gets activation type for current instance.
        /// </summary>
        public SharedLib.ClientTaskActivationType Activation { get; private set; }
        /// <summary>
        /// Add is available only while the parent list has at least one selected task.
        /// </summary>
        protected override bool OnCanAddCommand(object parameter) => Parent.IsItemsSelected;
        /// <summary>
        /// One entry is added per selected task, enabled and carrying this view's activation type;
        /// a task already in this list is added again.
        /// </summary>
        protected override void OnAddCommand(object parameter) => Parent.SelectedItemsOfType<TaskBaseEditViewModelProxy>().ToList().ForEach(x => Add(new ClientTaskEditViewModelProxy()
        {
            Proxy = x,
            IsEnabled = true,
            Activation = Activation
        }));
        /// <summary>
        /// Re-evaluates command availability so that Add follows the parent's selection.
        /// </summary>
        private void parent_SelectedChanged(object sender, SharedLib.SelectedChangeEventArgs<TaskBaseEditViewModelProxy> e) => ResetCommands();
    }
}
