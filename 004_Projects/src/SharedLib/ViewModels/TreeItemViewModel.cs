using System.Collections.Generic;
using System.Linq;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Item of a tree with a three-state check box: checking an item checks its children,
    /// and an item whose children differ is neither checked nor unchecked.
    /// </summary>
    public class TreeItemViewModel : ViewModel, ITreeItemViewModel
    {
        #region Fields

        private string name;
        private bool? isChecked = false;
        private bool isExpanded;
        private List<TreeItemViewModel> children = new List<TreeItemViewModel>();
        private ITreeItemViewModel parent;

        #endregion

        public TreeItemViewModel(string name) : this(name, false)
        {
        }

        public TreeItemViewModel(string name, bool isInitiallySelected)
        {
            this.name = name;
            IsInitiallySelected = isInitiallySelected;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Gets a value indicating whether the item is selected when the tree is shown.
        /// </summary>
        public bool IsInitiallySelected { get; }

        /// <summary>
        /// Gets or sets the check state; setting it sets the children and updates the parent.
        /// </summary>
        public bool? IsChecked
        {
            get => isChecked;
            set => SetIsChecked(value, true, true);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        /// <summary>
        /// Gets or sets the child items.
        /// </summary>
        public List<TreeItemViewModel> Children
        {
            get => children;
            set => SetProperty(ref children, value);
        }

        /// <summary>
        /// Gets or sets the parent item.
        /// </summary>
        public ITreeItemViewModel Parent
        {
            get => parent;
            set => SetProperty(ref parent, value);
        }

        IEnumerable<ITreeItemViewModel> ITreeItemViewModel.Children => Children;

        #endregion

        #region Functions

        /// <inheritdoc />
        public void Initialize()
        {
            foreach (var child in Children)
            {
                child.Parent = this;
                child.Initialize();
            }
        }

        /// <inheritdoc />
        public void VerifyCheckState()
        {
            var states = Children.Select(child => child.IsChecked).Distinct().ToList();
            SetIsChecked(states.Count == 1 ? states[0] : null, false, true);
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (isChecked == value)
                return;

            var oldValue = isChecked;
            isChecked = value;

            if (updateChildren && value.HasValue)
                Children.ForEach(child => child.SetIsChecked(value, true, false));

            if (updateParent)
                Parent?.VerifyCheckState();

            RaisePropertyChanged(this, new PropertyChangedEventArgsEx(nameof(IsChecked), value, oldValue));
        }

        #endregion
    }
}
