/*
 * A dialog for editing an app group: its name and the apps chosen by checking nodes in a tree.
 * Items holds the root tree nodes, under which category nodes nest and app nodes sit. FromSource
 * loads only the id and name, keeping the entity for the duplicate-name check. ToSource walks the
 * checked app nodes, collects their ids into a set and builds a new AppGroup with one AppGroupApp
 * link per id. The name must be unique, ignoring case, among the parent list's other groups and
 * must not end in whitespace.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using Manager.ViewModels;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;

// ReSharper disable once CheckNamespace
namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AppGroupEditViewModel : DialogSelectOfTypeViewModelBase<TreeItemViewModel, BaseDialog>, ISourceConverter<AppGroup>
    {
        [ImportingConstructor]
        public AppGroupEditViewModel(BaseDialog view) : base(view)
        {
            // The view comes straight from the composition container. The dialog uses a fixed 800
            // by 600 size instead of sizing to its content.
            view.Content = ImportComposer.Container.GetExportedValue<Views.AppGroupEditView>();
            view.SizeToContent = System.Windows.SizeToContent.Manual;
            view.Width = 800;
            view.Height = 600;
        }

        [Import] public Services.LocalizationService LocalizationService { get; protected set; }

        int id;
        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        string name;
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        [IgnorePropertyModification]
        [Import] AppGroupsViewModel Parent { get; set; }

        [IgnorePropertyModification]
        public AppGroup Entity { get; protected set; }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            switch (propertyName)
            {
                case nameof(Name):

                    // Other groups are matched case-insensitively, and the group whose Entity is
                    // the one loaded here is skipped; for example, "games" clashes with an
                    // existing "Games".
                    if (!string.IsNullOrWhiteSpace(name) &&
                        Parent.Items.Where(x => string.Compare(x.Name, name, true) == 0 && Entity != x.Entity).Any())
                        AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));

                    // The pattern matches trailing whitespace, so "Office " is rejected; leading
                    // spaces pass this check.
                    if (!string.IsNullOrWhiteSpace(value as string) &&
                        System.Text.RegularExpressions.Regex.IsMatch(value.ToString(), @"\s+$"))
                        AddError(propertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));

                    break;
            }
        }

        /// <summary>
        /// Recurses into subcategories first, then adds the checked apps directly under this
        /// category. The HashSet keeps an app listed twice in the tree to one id.
        /// </summary>
        private void GetChecked(AppGroupCategoryTreeItemViewModel treeItem, HashSet<int> set)
        {
            treeItem.Children.Where(x => x is AppGroupCategoryTreeItemViewModel).Cast<AppGroupCategoryTreeItemViewModel>()
                .ToList().ForEach(y => GetChecked(y, set));
            // IsChecked is nullable, and null counts as unchecked.
            treeItem.Children.Where(x => x is AppGroupAppTreeItemViewModel)
                .Cast<AppGroupAppTreeItemViewModel>().Where(y => y.IsChecked.GetValueOrDefault()).ToList().ForEach(e => set.Add(e.Id));
        }

        public AppGroup ToSource()
        {
            var appList = new HashSet<int>();
            foreach (var treeItem in Items)
            {
                // it's app category
                foreach (var categoryTreeItem in treeItem.Children.Where(x => x is AppGroupCategoryTreeItemViewModel)
                    .Cast<AppGroupCategoryTreeItemViewModel>())
                {
                    // Only category children of each root are walked; the root nodes themselves
                    // are not inspected for apps.
                    GetChecked(categoryTreeItem, appList);
                }
            }

            // A new entity is built each time; the links carry only AppId.
            var result = new AppGroup{Id = Id, Name = Name };
            result.Apps.UnionWith(appList.Select(x => new AppGroupApp {AppId = x}));
            return result;
        }

        public void FromSource(AppGroup source)
        {
            if (source == null)
                throw new System.ArgumentNullException(nameof(source));
            // Kept so the name check can tell this group apart from the others.
            Entity = source;
            Id = source.Id;
            Name = source.Name;
        }
    }
}
