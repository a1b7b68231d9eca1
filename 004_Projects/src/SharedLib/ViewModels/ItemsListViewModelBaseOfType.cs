using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SharedLib.Views;
using SkinInterfaces;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Editable list of items: adds, edits, removes, deletes, clears, reorders and duplicates items through commands,
    /// and carries accept and cancel commands for the dialog or view that hosts it.
    /// </summary>
    /// <typeparam name="TItemType">Type of the items.</typeparam>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class ItemsListViewModelBaseOfType<TItemType, TView> : SelectViewModelBaseOfType<TItemType, TView> where TView : IView
    {
        #region Fields

        private IExecutionChangedAwareCommand acceptCommand;
        private IExecutionChangedAwareCommand cancelCommand;
        private IExecutionChangedAwareCommand addCommand;
        private IExecutionChangedAwareCommand editCommand;
        private IExecutionChangedAwareCommand removeCommand;
        private IExecutionChangedAwareCommand deleteCommand;
        private IExecutionChangedAwareCommand clearCommand;
        private IExecutionChangedAwareCommand moveUpCommand;
        private IExecutionChangedAwareCommand moveDownCommand;
        private IExecutionChangedAwareCommand setDefaultCommand;
        private IExecutionChangedAwareCommand duplicateCommand;
        private Dictionary<Enum, string> itemTypes;
        private bool isShowingDeleted;

        #endregion

        protected ItemsListViewModelBaseOfType()
        {
        }

        protected ItemsListViewModelBaseOfType(TView view) : base(view)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether items added by <see cref="AddCommand"/> are validated.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsValidatingNewItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the order of the items is kept in their display or use order.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsUpdatingItemOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether items marked as deleted are shown; changing it refreshes the view.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsShowingDeleted
        {
            get => isShowingDeleted;
            set
            {
                if (SetProperty(ref isShowingDeleted, value))
                    Refresh();
            }
        }

        /// <summary>
        /// Gets the types of items that can be added, with their display names.
        /// </summary>
        [IgnorePropertyModification]
        public Dictionary<Enum, string> ItemTypes
        {
            get
            {
                if (itemTypes == null)
                    GetTypes();
                return itemTypes;
            }
            protected set { SetProperty(ref itemTypes, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets the command that accepts the list.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand AcceptCommand
        {
            get => acceptCommand ?? (acceptCommand = new SimpleCommand<object, object>(OnCanAcceptCommand, OnAcceptCommand));
            set => SetProperty(ref acceptCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that cancels the list.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand CancelCommand
        {
            get => cancelCommand ?? (cancelCommand = new SimpleCommand<object, object>(OnCanCancelCommand, OnCancelCommand));
            set => SetProperty(ref cancelCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that adds an item.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand AddCommand
        {
            get => addCommand ?? (addCommand = new SimpleCommand<object, object>(OnCanAddCommand, OnAddCommand));
            set => SetProperty(ref addCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that edits the selected item.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand EditCommand
        {
            get => editCommand ?? (editCommand = new SimpleCommand<object, object>(OnCanEditCommand, OnEditCommand));
            set => SetProperty(ref editCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that removes the selected items.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand RemoveCommand
        {
            get => removeCommand ?? (removeCommand = new SimpleCommand<object, object>(OnCanRemoveCommand, OnRemoveCommand));
            set => SetProperty(ref removeCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that deletes the selected items.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand DeleteCommand
        {
            get => deleteCommand ?? (deleteCommand = new SimpleCommand<object, object>(OnCanDeleteCommand, OnDeleteCommand));
            set => SetProperty(ref deleteCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that removes every item.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand ClearCommand
        {
            get => clearCommand ?? (clearCommand = new SimpleCommand<object, object>(OnCanClearCommand, OnClearCommand));
            set => SetProperty(ref clearCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that moves the selected item up.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand MoveUpCommand
        {
            get => moveUpCommand ?? (moveUpCommand = new SimpleCommand<object, object>(OnCanMoveUpCommand, OnMoveUpCommand));
            set => SetProperty(ref moveUpCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that moves the selected item down.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand MoveDownCommand
        {
            get => moveDownCommand ?? (moveDownCommand = new SimpleCommand<object, object>(OnCanMoveDownCommand, OnMoveDownCommand));
            set => SetProperty(ref moveDownCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that makes the selected item the default.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand SetDefaultCommand
        {
            get => setDefaultCommand ?? (setDefaultCommand = new SimpleCommand<object, object>(OnCanSetDefaultCommand, OnSetDefaultCommand));
            set => SetProperty(ref setDefaultCommand, value);
        }

        /// <summary>
        /// Gets or sets the command that duplicates the selected item.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand DuplicateCommand
        {
            get => duplicateCommand ?? (duplicateCommand = new SimpleCommand<object, object>(OnCanDuplicateCommand, OnDuplicateCommand));
            set => SetProperty(ref duplicateCommand, value);
        }

        #endregion

        #region Command handlers

        protected virtual bool OnCanAcceptCommand(object parameter) => IsValid;

        protected virtual void OnAcceptCommand(object parameter)
        {
        }

        protected virtual bool OnCanCancelCommand(object parameter) => true;

        protected virtual void OnCancelCommand(object parameter)
        {
        }

        protected virtual bool OnCanAddCommand(object parameter) => true;

        /// <summary>
        /// Creates, initializes and adds a new item, validates it and puts it in order when required, and selects it.
        /// </summary>
        protected virtual void OnAddCommand(object parameter)
        {
            var item = OnCreateNew();
            OnInitializeNew(item);
            Add(item);

            if (IsValidatingNewItems)
                (item as IValidateViewModelBase)?.Validate();
            if (IsUpdatingItemOrder)
                UpdateOrderIfReqired(item);

            SelectedItem = item;
        }

        protected virtual bool OnCanEditCommand(object parameter) => IsSingleSelected;

        protected virtual void OnEditCommand(object parameter)
        {
        }

        protected virtual bool OnCanRemoveCommand(object parameter) => IsItemsSelected;

        /// <summary>
        /// Removes the selected items.
        /// </summary>
        protected virtual void OnRemoveCommand(object parameter)
        {
            RemoveRange(SelectedItems.ToList());
            if (IsUpdatingItemOrder)
                UpdateOrder();
        }

        protected virtual bool OnCanDeleteCommand(object parameter) => OnCanRemoveCommand(parameter);

        protected virtual void OnDeleteCommand(object parameter) => OnRemoveCommand(parameter);

        protected virtual bool OnCanClearCommand(object parameter) => HasItems;

        /// <summary>
        /// Removes every item.
        /// </summary>
        protected virtual void OnClearCommand(object parameter)
        {
            RemoveRange(Items.ToList());
        }

        protected virtual bool OnCanMoveUpCommand(object parameter) => IsSingleSelected && !IsSelectedFirst;

        protected virtual void OnMoveUpCommand(object parameter) => MoveSelected(-1);

        protected virtual bool OnCanMoveDownCommand(object parameter) => IsSingleSelected && !IsSelectedLast;

        protected virtual void OnMoveDownCommand(object parameter) => MoveSelected(1);

        protected virtual bool OnCanSetDefaultCommand(object parameter) => IsSingleSelected;

        protected virtual void OnSetDefaultCommand(object parameter)
        {
        }

        protected virtual bool OnCanDuplicateCommand(object parameter) => IsSingleSelected && SelectedItem is ICloneable;

        /// <summary>
        /// Adds and selects a clone of the selected item.
        /// </summary>
        protected virtual void OnDuplicateCommand(object parameter)
        {
            var item = (TItemType)((ICloneable)SelectedItem).Clone();
            Add(item);
            if (IsUpdatingItemOrder)
                UpdateOrderIfReqired(item);
            SelectedItem = item;
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            acceptCommand?.RaiseCanExecuteChanged();
            cancelCommand?.RaiseCanExecuteChanged();
            addCommand?.RaiseCanExecuteChanged();
            editCommand?.RaiseCanExecuteChanged();
            removeCommand?.RaiseCanExecuteChanged();
            deleteCommand?.RaiseCanExecuteChanged();
            clearCommand?.RaiseCanExecuteChanged();
            moveUpCommand?.RaiseCanExecuteChanged();
            moveDownCommand?.RaiseCanExecuteChanged();
            setDefaultCommand?.RaiseCanExecuteChanged();
            duplicateCommand?.RaiseCanExecuteChanged();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Creates a new item.
        /// </summary>
        protected virtual TItemType OnCreateNew()
        {
            return Activator.CreateInstance<TItemType>();
        }

        /// <summary>
        /// Initializes a new item before it is added.
        /// </summary>
        protected virtual void OnInitializeNew(TItemType item)
        {
        }

        /// <summary>
        /// Fills <see cref="ItemTypes"/>.
        /// </summary>
        protected virtual void GetTypes()
        {
        }

        /// <summary>
        /// Sets the order of the item to its position in <see cref="SelectViewModelBaseOfType{TItemType, TView}.Items"/> when it differs.
        /// </summary>
        protected void UpdateOrderIfReqired(TItemType item)
        {
            int index = Items.IndexOf(item);
            if (index < 0)
                return;

            if (item is IDisplayOrder displayOrder && displayOrder.DisplayOrder != index)
                displayOrder.DisplayOrder = index;
            else if (item is IUseOrder useOrder && useOrder.UseOrder != index)
                useOrder.UseOrder = index;
        }

        private void UpdateOrder()
        {
            foreach (var item in Items.ToList())
                UpdateOrderIfReqired(item);
        }

        private void MoveSelected(int offset)
        {
            var items = Items;
            var item = SelectedItem;
            int index = items.IndexOf(item);
            int newIndex = index + offset;
            if (index < 0 || newIndex < 0 || newIndex >= items.Count)
                return;

            if (items is ObservableCollection<TItemType> observable)
            {
                observable.Move(index, newIndex);
            }
            else
            {
                items.RemoveAt(index);
                items.Insert(newIndex, item);
            }

            if (IsUpdatingItemOrder)
                UpdateOrder();

            SelectedItem = item;
        }

        #endregion
    }
}
