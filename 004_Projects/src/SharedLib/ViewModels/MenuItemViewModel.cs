using System;
using System.Collections.ObjectModel;
using SkinInterfaces;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Menu item bound to a command, with its sub-items.
    /// </summary>
    public class MenuItemViewModel : PropertyChangedBase, IMenuItemViewModel
    {
        #region Fields

        private string header;
        private string iconResource;
        private bool isVectorIcon;
        private bool isSeperator;
        private bool cantExecuteHide;
        private bool isCheckable;
        private bool isChecked;
        private IExecutionChangedAwareCommand command;
        private object commandParameter;
        private ObservableCollection<IMenuItemViewModel> children = new ObservableCollection<IMenuItemViewModel>();

        #endregion

        public MenuItemViewModel()
        {
        }

        public MenuItemViewModel(string header)
        {
            this.header = header;
        }

        #region Properties

        /// <summary>
        /// Gets the identifier of the item.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Gets the sub-items.
        /// </summary>
        public ObservableCollection<IMenuItemViewModel> Children
        {
            get => children;
            set => SetProperty(ref children, value);
        }

        /// <summary>
        /// Gets the default view of the sub-items.
        /// </summary>
        public System.ComponentModel.ICollectionView ChildrenView => System.Windows.Data.CollectionViewSource.GetDefaultView(Children);

        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        public string IconResource
        {
            get => iconResource;
            set => SetProperty(ref iconResource, value);
        }

        public bool IsVectorIcon
        {
            get => isVectorIcon;
            set => SetProperty(ref isVectorIcon, value);
        }

        public bool IsSeperator
        {
            get => isSeperator;
            set => SetProperty(ref isSeperator, value);
        }

        public bool CantExecuteHide
        {
            get => cantExecuteHide;
            set => SetProperty(ref cantExecuteHide, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item toggles its checked state.
        /// </summary>
        public bool IsCheckable
        {
            get => isCheckable;
            set => SetProperty(ref isCheckable, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is checked.
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        public IExecutionChangedAwareCommand Command
        {
            get => command;
            set => SetProperty(ref command, value);
        }

        public object CommandParameter
        {
            get => commandParameter;
            set => SetProperty(ref commandParameter, value);
        }

        /// <summary>
        /// Gets or sets the text of the item's shortcut key.
        /// </summary>
        public string Shortcut { get; set; }

        /// <summary>
        /// Tells the menu that the item's children have changed.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(nameof(Children));
        }

        #endregion
    }
}
