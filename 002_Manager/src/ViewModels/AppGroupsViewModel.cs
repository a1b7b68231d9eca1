/*
 * Lists app groups and opens an edit dialog, taken from the composition service, to create or
 * change one. Before the dialog shows, GetModels builds a single root node holding the category
 * tree with apps under their categories. It checks every app for a new group and only the group's
 * members when editing. The proxy class carries a group's id, name and app links and converts to
 * and from the entity. It also keeps the entity it was last loaded from, so a later edit can
 * reload the dialog from it.
 */
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Manager.ViewModels
{
    [Export]
    public class AppGroupsViewModel : ItemsListViewModelBase<AppGroupEditViewModelProxy, SharedLib.Views.IView>
    {
        [ImportingConstructor]
        public AppGroupsViewModel(AppGroupsView view) : base(view)
        {
            IsTrackingModifications = true;
        }

        [Import]
        public CompositionService CompostionService { get; set; }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        protected override void OnAddCommand(object parameter)
        {
            var dialog = CompostionService.GetExportedValue<AppGroupEditViewModel>();

            // Passing null makes GetModels check every app, so a new group starts with all apps
            // selected.
            dialog.Items = GetModels(null);
            dialog.Validate();

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                var vmGroup = new AppGroupEditViewModelProxy(dialog.ToSource());
                Add(vmGroup);
            }
        }

        protected override void OnEditCommand(object parameter)
        {
            var selected = SelectedItem;
            var dialog = CompostionService.GetExportedValue<AppGroupEditViewModel>();

            // The dialog's fields load from the entity kept by the proxy, while the checked apps
            // come from the proxy's current Apps through ToSource. This relies on SelectedItem
            // being set.
            dialog.FromSource(selected.Entity);
            dialog.Items = GetModels(selected.ToSource());
            dialog.Validate();
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                var model = dialog.ToSource();
                // The existing proxy is updated in place, and its Entity becomes the entity the
                // dialog returned.
                selected.FromSource(model);
            }
        }

        private List<TreeItemViewModel> GetModels(Welvinex.DAL.Entities.AppGroup group)
        {
            var categories = EntityLocator.AppCategories.Select(x => new AppGroupCategoryTreeItemViewModel(x.Entity)).ToList();
            var apps = EntityLocator.Apps.Select(x => new AppGroupAppTreeItemViewModel(x.Entity)).ToList();

            var root = new TreeItemViewModel("Root", true);

            foreach (var appCategory in categories)
            {
                // Apps are assigned here with '=' before subcategories are appended in the loop
                // below; swapping the two loops would let this assignment discard the
                // subcategories. An app whose category id matches no category lands in no node.
                appCategory.Children = apps.Where(x => x.AppCategoryId == appCategory.Id).ToList<TreeItemViewModel>();
            }

            // Only categories without a parent hang off the root, so a category whose ParentId
            // matches no category id appears nowhere in the tree.
            root.Children = categories.Where(x => x.ParentId == null).ToList<TreeItemViewModel>();
            foreach (var cat in categories)
            {
                cat.Children.AddRange(categories.Where(x => x.ParentId == cat.Id).ToList<TreeItemViewModel>());
            }

            root.Initialize();
            root.IsExpanded = true;
            apps.ForEach(x =>
            {
                // Checked state is set after Initialize. With a null group every app is checked;
                // otherwise only apps whose Id appears among the group's app links are checked.
                x.IsChecked = group == null || group.Apps.Any(y => y.AppId == x.Id);
            });

            return new List<TreeItemViewModel> { root };
        }
    }

    public class AppGroupEditViewModelProxy : ValidateViewModelBase<SharedLib.Views.IView>, ISourceConverter<Welvinex.DAL.Entities.AppGroup>
    {
        private int id;
        private string name;
        private System.Collections.Generic.IEnumerable<Welvinex.DAL.Entities.AppGroupApp> apps;

        public AppGroupEditViewModelProxy(Welvinex.DAL.Entities.AppGroup source) : base(null)
        {
            FromSource(source);
        }

        internal AppGroupEditViewModelProxy() : base(null)
        {
        }

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }


        [System.ComponentModel.DataAnnotations.Required()]
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        public System.Collections.Generic.IEnumerable<Welvinex.DAL.Entities.AppGroupApp> Apps
        {
            get { return apps; }
            set { SetProperty(ref apps, value); }
        }

        public Welvinex.DAL.Entities.AppGroup ToSource()
        {
            Welvinex.DAL.Entities.AppGroup source = new Welvinex.DAL.Entities.AppGroup()
            {
                Id = Id,
                Name = Name
            };
            
            source.Apps.UnionWith(Apps);

            return source;
        }

        public void FromSource(Welvinex.DAL.Entities.AppGroup source)
        {
            // A null source throws before any property changes. The entity is kept for later
            // edits, and Apps is copied into a new list.
            Entity = source ?? throw new System.ArgumentNullException(nameof(source));
            Id = source.Id;
            Name = source.Name;
            Apps = source.Apps.ToList();
        }

        public Welvinex.DAL.Entities.AppGroup Entity { get; protected set; }
    }
}
