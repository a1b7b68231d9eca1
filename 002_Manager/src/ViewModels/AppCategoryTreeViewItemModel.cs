/*
 * Wraps an app category entity as a tree node. Its children view sorts newly added items first,
 * then categories before apps, then by name. Its child filter keeps apps that match a wildcard and
 * categories that still have visible children. The entity's id and parent id are copied once, at
 * construction. Name is validated against the required and 45-character limits when it is set, and
 * the edit state and rename commands raise change notifications for binding.
 */
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Input;

namespace Manager.ViewModels
{
    public class AppCategoryTreeViewItemModel : TreeItemViewModelObservable
    {
        private bool isEditing;
        private ICommand renameCommand;
        private ICommand renameCancelCommand;

        public AppCategoryTreeViewItemModel(AppCategory cat)
            : base(cat.Name, false, null)
        {
            this.IsCategory = true;
            Id = cat.Id;
            ParentId = cat.ParentId;

            // Sort keys apply in order. IsAddedAsNew descending puts true first, so a just-added
            // child leads. Among equals, IsCategory descending puts subcategories above apps, and
            // remaining ties fall back to Name ascending.
            this.ChildrenView.SortDescriptions.Add(new SortDescription(nameof(AppCategoryTreeViewItemModel.IsAddedAsNew), ListSortDirection.Descending));
            this.ChildrenView.SortDescriptions.Add(new SortDescription(nameof(AppCategoryTreeViewItemModel.IsCategory), ListSortDirection.Descending));
            this.ChildrenView.SortDescriptions.Add(new SortDescription(nameof(AppTreeItemViewModel.Name), ListSortDirection.Ascending));
        }

        public System.Collections.Generic.IEnumerable<MenuItemViewModel> Binders
        {
            get; set;
        }

        public Wildcard Filter
        {
            get; set;
        }

        public int Id
        {
            get;
            set;
        }

        public int? ParentId
        {
            get;
            set;
        }

        [Required()]
        [StringLength(45)]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                SetPropertyAndValidate(ref this.name, value);
            }
        }

        public bool IsEditing
        {
            get { return isEditing; }
            set { SetProperty(ref isEditing, value); }
        }

        public bool IsCategory
        {
            get;
            set;
        }

        public bool IsAddedAsNew
        {
            get;
            set;
        }

        public ICommand RenameCommand
        {
            get { return renameCommand; }
            set { SetProperty(ref renameCommand, value); }
        }

        public ICommand RenameCancelCommand
        {
            get { return renameCancelCommand; }
            set { SetProperty(ref renameCancelCommand, value); }
        }

        /// <summary>
        /// Without a filter every child passes. An app passes when its name or any non-null
        /// executable name matches. A category passes only when its own ChildrenView still has
        /// items, so a subcategory whose apps all fail is hidden; that relies on the subcategory's
        /// view having been refreshed first. Anything else is rejected.
        /// </summary>
        protected override bool OnChildFilter(object item)
        {
            var filter = Filter;
            if (filter == null)
                return true;

            AppTreeItemViewModel app = item as AppTreeItemViewModel;

            if(app != null)
            {
                return filter.IsMatch(app.Name) || (app.ExecutableNames.Any(x => x != null && filter.IsMatch(x)));
            }

            var cat = item as AppCategoryTreeViewItemModel;
            return cat != null && !cat.ChildrenView.IsEmpty;
        }

        protected override void OnRefresh()
        {
            this.ChildrenView.Refresh();
        }
    }
}
