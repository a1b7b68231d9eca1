using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Welvinex.DAL.Entities;
using SkinInterfaces;
using SharedLib.ViewModels;
using SharedLib.Plugins;
using SharedLib;
using SharedLib.Views;
using System;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents a application publisher and developer view model
    /// </summary>
    public class AppEnterpriseEditViewModel : ItemsListViewModelBase<IView>
    {
        /// <summary>
        /// Either slot may hold null or the null surrogate. The edit and remove commands treat both
        /// as having no selection.
        /// </summary>
        private AppEnterpriseProxy publisher;
        private AppEnterpriseProxy developer;

        private IExecutionChangedAwareCommand editPublisherCommand;
        private IExecutionChangedAwareCommand removePublisherCommand;

        private IExecutionChangedAwareCommand editDeveloperCommand;
        private IExecutionChangedAwareCommand removeDeveloperCommand;


        /// <summary>
        /// Constructor
        /// </summary>
        public AppEnterpriseEditViewModel() 
        {
            IsTrackingModifications = true;
        }


        /// <summary>
        /// Gets or sets current publisher
        /// </summary>
        public AppEnterpriseProxy Publisher 
        {
            get { return publisher; }
            set 
            { 
                SetPropertyAndValidate(ref publisher, value);
                // Commands are reset after every assignment because whether edit and remove are
                // enabled depends on the current publisher.
                ResetCommands();
            }
        }


        /// <summary>
        /// Gets or sets current developer
        /// </summary>
        public AppEnterpriseProxy Developer
        {
            get { return developer; }
            set
            {
                SetPropertyAndValidate(ref developer, value);
                // As with Publisher, command availability follows the developer slot.
                ResetCommands();
            }
        }


        /// <summary>
        /// Gets the command to edit the publisher 
        /// </summary>
        public IExecutionChangedAwareCommand EditPublisherCommand
        {
            // Created once on first read and then cached. The handler ignores its own parameter
            // and always targets the publisher slot.
            get { return editPublisherCommand == null ? editPublisherCommand = new SimpleCommand<object, object>(OnCanEditPublisherCommand, OnEditPublisherCommand) : editPublisherCommand; }
        }


        /// <summary>
        /// Gets the command to remove the publisher 
        /// </summary>
        public IExecutionChangedAwareCommand RemovePublisherCommand
        {
            get { return removePublisherCommand == null ? removePublisherCommand = new SimpleCommand<object, object>(OnCanRemovePublisherCommand, OnRemovePublisherCommand) : removePublisherCommand; }
        }


        /// <summary>
        /// Gets the command to edit the developer 
        /// </summary>
        public IExecutionChangedAwareCommand EditDeveloperCommand
        {
            get { return editDeveloperCommand == null ? editDeveloperCommand = new SimpleCommand<object, object>(OnCanEditDeveloperCommand, OnEditDeveloperCommand) : editDeveloperCommand; }
        }


        /// <summary>
        /// Gets the command to remove the developer 
        /// </summary>
        public IExecutionChangedAwareCommand RemoveDeveloperCommand
        {
            get { return removeDeveloperCommand == null ? removeDeveloperCommand = new SimpleCommand<object, object>(OnCanRemoveDeveloperCommand, OnRemoveDeveloperCommand) : removeDeveloperCommand; }
        }


        #region ItemsListViewModelBase<IView> overrides
        /// <summary>
        /// Returns a value that indicates whether or not the command OnAddCommand can be executed
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        /// <returns>True if OnAddCommand can be executed; otherwise, false</returns>
        protected override bool OnCanAddCommand(object parameter)
        {
            return true;
        }


        /// <summary>
        /// Occurs when OnAddCommand is called
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        protected override void OnAddCommand(object parameter)
        {
            RenameViewModel viewModel = ImportComposer.Container.GetExportedValue<RenameViewModel>();
            // The dialog caps new names at 45 characters, which is tighter than the 255 that Name
            // validation allows.
            viewModel.MaxLength = 45;
            // The list is keyed by name, so ToDictionary throws if two items share a name or any
            // name is null.
            viewModel.ValidationList = this.ItemsOfType<AppEnterpriseProxy>().ToDictionary(x => x.Name, y => (object)y);

            // ShowDialog returns a nullable bool. Only an explicit true adds an item; cancel or
            // null does nothing.
            if (viewModel.ShowDialog() == true)
            {
                AppEnterpriseProxy enterprise = new AppEnterpriseProxy(new AppEnterprise { Name = viewModel.Name });

                // Parameter "0" targets the publisher, while null or any other integer targets the
                // developer. Text that is not an integer makes int.Parse throw.
                bool isAddingPublisher = parameter == null ? false : int.Parse(parameter.ToString()) == 0 ? true : false;

                // Add managed
                Add(enterprise);

                // Set as current selected
                if (isAddingPublisher)                
                    Publisher = enterprise;                
                else                
                    Developer = enterprise;                                
            }
        }


        /// <summary>
        /// Returns a value that indicates whether or not the command OnRemoveCommand can be executed
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        /// <returns>True if OnRemoveCommand can be executed; otherwise, false</returns>
        protected override bool OnCanRemoveCommand(object parameter)
        {
            // Enabled only when the targeted slot holds a real entry. A null parameter always
            // disables it, and so does a null or null-surrogate selection.
            return parameter == null ? false : int.Parse(parameter.ToString()) == 0 ? 
                Publisher == null || Publisher.IsNullSurrogate ? false : true :
                Developer == null || Developer.IsNullSurrogate ? false : true;
        }


        /// <summary>
        /// Occurs when OnRemoveCommand is called
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        protected override void OnRemoveCommand(object parameter)
        {
            bool isRemovingPublisher = parameter == null ? false : int.Parse(parameter.ToString()) == 0 ? true : false;
            // Single requires exactly one null surrogate among the items and throws for none or
            // several. It is looked up before the removal.
            AppEnterpriseProxy nullSurrogate = this.ItemsOfType<AppEnterpriseProxy>().Where(x => x.IsNullSurrogate).Single();
            AppEnterpriseProxy item = isRemovingPublisher ? Publisher : Developer;
            
            if (item != null)
            {
                // Remove
                Remove(item);

                // Fires selection
                Publisher = Publisher == null ? nullSurrogate : Publisher;
                // A slot left null falls back to the null surrogate. The reassignment also runs
                // each setter, which refreshes command state.
                Developer = Developer == null ? nullSurrogate : Developer;
            }
        }


        /// <summary>
        /// Returns a value that indicates whether or not the command OnEditCommand can be executed
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        /// <returns>True if OnEditCommand can be executed; otherwise, false</returns>
        protected override bool OnCanEditCommand(object parameter)
        {
            // Same rule as removal: renaming needs a parameter and a real selection in that slot.
            return parameter == null ? false : int.Parse(parameter.ToString()) == 0 ? 
                Publisher == null || Publisher.IsNullSurrogate ? false : true :
                Developer == null || Developer.IsNullSurrogate ? false : true;
        }


        /// <summary>
        /// Occurs when OnEditCommand is called
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        protected override void OnEditCommand(object parameter)
        {
            bool isEditingPublisher = parameter == null ? false : int.Parse(parameter.ToString()) == 0 ? true : false;
            RenameViewModel viewModel = ImportComposer.Container.GetExportedValue<RenameViewModel>();
            viewModel.MaxLength = 45;
            // Same precondition as when adding: no duplicate or null names among the items.
            viewModel.ValidationList = this.ItemsOfType<AppEnterpriseProxy>().ToDictionary(x => x.Name, y => (object)y);
            AppEnterpriseProxy selection = isEditingPublisher ? Publisher : Developer;

            if (selection != null)
            {
                // To check duplicates
                viewModel.SourceItem = selection;

                // Get current selected
                viewModel.Name = selection.Name;

                // Request a new name
                if (viewModel.ShowDialog() == true)
                {
                    // The proxy is renamed in place, which runs Name validation.
                    selection.Name = viewModel.Name;
                }
            }
        }


        /// <summary>
        /// These wrappers pin the slot: 0 for the publisher, 1 for the developer.
        /// </summary>
        private bool OnCanEditPublisherCommand(object parameter)
        {
            return OnCanEditCommand(0); 
        }


        private void OnEditPublisherCommand(object parameter)
        {
            OnEditCommand(0);
        }


        private  bool OnCanRemovePublisherCommand(object parameter)
        {
            return OnCanRemoveCommand(0);
        }


        private void OnRemovePublisherCommand(object parameter)
        {
            OnRemoveCommand(0);
        }


        private bool OnCanEditDeveloperCommand(object parameter)
        {
            return OnCanEditCommand(1);
        }


        private void OnEditDeveloperCommand(object parameter)
        {
            OnEditCommand(1);
        }


        private bool OnCanRemoveDeveloperCommand(object parameter)
        {
            return OnCanRemoveCommand(1);
        }


        private void OnRemoveDeveloperCommand(object parameter)
        {
            OnRemoveCommand(1);
        }


        /// <summary>
        /// Resets all commands
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // Each getter creates its command when missing, so these null checks never skip a
            // call.
            EditDeveloperCommand?.RaiseCanExecuteChanged();
            RemoveDeveloperCommand?.RaiseCanExecuteChanged();
            EditPublisherCommand?.RaiseCanExecuteChanged();
            RemovePublisherCommand?.RaiseCanExecuteChanged();
        }

        #endregion
    }


    /// <summary>
    /// Exposes a proxy of <see cref="AppEnterprise"/> entity 
    /// </summary>
    public class AppEnterpriseProxy : ValidateViewModelBase<IView>, ISourceConverter<AppEnterprise>
    {
        private string name;
        private Guid guid;
        private int id;
        private bool isNullSurrogate;


        /// <summary>
        /// Constructor
        /// </summary>
        public AppEnterpriseProxy(AppEnterprise entity) 
        {
            // The entity must not be null; FromSource throws ArgumentException for null.
            FromSource(entity);
        }


        /// <summary>
        /// Gets the entity's ID
        /// </summary>
        public int Id 
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }


        /// <summary>
        /// Gets the entity's name
        /// </summary>
        [StringLength(255)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }


        /// <summary>
        /// Gets the entity's GUID
        /// </summary>
        public Guid Guid 
        {
            get { return guid; }
            // Outside derived types, the GUID is set only through FromSource. ToSource copies it
            // back unchanged.
            protected set { SetProperty(ref guid, value); }
        }


        /// <summary>
        /// Gets a value that indicates whether or not this instance represents a null surrogate
        /// </summary>
        public bool IsNullSurrogate { get { return isNullSurrogate; } internal set { SetProperty(ref isNullSurrogate, value); } }


        /// <summary>
        /// Builds a new entity holding only Id, Guid and Name. IsNullSurrogate is not carried over.
        /// </summary>
        public AppEnterprise ToSource()
        {
            AppEnterprise entity = new AppEnterprise();

            entity.Id = this.Id;
            entity.Guid = this.Guid;
            entity.Name= this.Name;

            return entity;
        }

        public void FromSource(AppEnterprise source)
        {
            if (source == null)
                throw new ArgumentException("source");
      
            Id = source.Id;
            // Name goes through SetPropertyAndValidate, so loading an entity runs validation.
            Name = source.Name;
            Guid = source.Guid;
        }


        /// <summary>
        /// Returns an empty property descriptor collection
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            // Returns a new empty collection on every call, so descriptor-based consumers see no
            // properties on this proxy.
            return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }
    }
}
