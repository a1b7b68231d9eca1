/*
 * Shows app categories and apps as a filterable tree in a flyout and keeps that tree in step with
 * the service. Start loads every category and app once through CurrentService into id-keyed
 * dictionaries. It then builds tree view models and a "Move" submenu that mirrors the category
 * hierarchy. Each command first calls the service and then repeats the change locally through the
 * Internal methods, so the entity dictionaries, view model dictionaries, tree children and move
 * menu binders have to change together. OnImportsSatisfied hooks the view model events once, and a
 * disconnect clears IsInitialized so the next Start reloads everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.ViewModels;
using Manager.Views;
using MahApps.Metro.Controls;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.Modules
{
    using App = Welvinex.DAL.Entities.App;

    /// <summary>
    /// Exported through MEF so that its imports (ViewModel, EditViewModel) are set before
    /// OnImportsSatisfied runs.
    /// </summary>
    [Export]
    public class AppsModule : ModuleBase
    {
        #region Private Members

        /// <summary>
        /// Registered with MainModule on the first Start and reused after that. Its Content and
        /// DataContext swap between the tree view and the app editor view.
        /// </summary>
        Flyout flyout;
        /// <summary>
        /// Created lazily on the first filter change and deferred by 500 ms on each change, so
        /// Refresh runs after typing settles rather than on every keystroke.
        /// </summary>
        DeferredAction refreshAction;
        /// <summary>
        /// Category entities keyed by Id. Start replaces the whole dictionary, and the Internal
        /// methods add, remove or mutate entries afterwards.
        /// </summary>
        Dictionary<int, AppCategory> appCategoryEntities;
        /// <summary>
        /// App entities keyed by Id. OpenAppEditor replaces entries with the edited entity once an
        /// edit is accepted.
        /// </summary>
        Dictionary<int, App> appEntities;

        /// <summary>
        /// Tree view models for categories keyed by category Id, whatever their depth. A category's
        /// parent is found here by ParentId.
        /// </summary>
        private Dictionary<int, AppCategoryTreeViewItemModel> appCategoryViewModels =
            new Dictionary<int, AppCategoryTreeViewItemModel>();

        /// <summary>
        /// Tree view models for apps keyed by app Id. The app's parent category is found through
        /// AppCategoryViewModels by AppCategoryId.
        /// </summary>
        private Dictionary<int, AppTreeItemViewModel> appViewModels = new Dictionary<int, AppTreeItemViewModel>();

        /// <summary>
        /// Starts as "*", which matches everything. Filter changes rebuild it and push the new
        /// pattern to every category view model.
        /// </summary>
        private Wildcard appFilter = new Wildcard("*");

        /// <summary>
        /// One "move to" menu entry per category, keyed by category Id and nested like the
        /// categories themselves. Rename and move operations look entries up here to update headers
        /// and reparent them.
        /// </summary>
        private Dictionary<int, IdMenuBinder> moveToMenuBinders = new Dictionary<int, IdMenuBinder>();
        /// <summary>
        /// A single collection shared as Binders by every category view model, so one set of menu
        /// items serves all category context menus.
        /// </summary>
        private ObservableCollection<MenuItemViewModel> catMenuBinders = new ObservableCollection<MenuItemViewModel>();
        /// <summary>
        /// A single collection shared as Binders by every app view model.
        /// </summary>
        private ObservableCollection<MenuItemViewModel> appMenuBinders = new ObservableCollection<MenuItemViewModel>();
        /// <summary>
        /// The "Move" submenu root. The same instance sits in both the category and app menus; its
        /// children are a ROOT entry, a separator, then the top-level category entries.
        /// </summary>
        private MenuItemViewModel moveMenuToBinder;

        /// <summary>
        /// All command fields are created in Start; handlers use null-conditional calls because
        /// selection events can arrive before Start has run.
        /// </summary>
        IExecutionChangedAwareCommand moveToCategoryCommand;
        IExecutionChangedAwareCommand switchRenameCommand;
        IExecutionChangedAwareCommand switchRenameCancelCommand;
        IExecutionChangedAwareCommand appCategoryRenameCommand;
        IExecutionChangedAwareCommand appCategoryAddCommand;
        IExecutionChangedAwareCommand appAddCommand;
        IExecutionChangedAwareCommand removeCommand;
        IExecutionChangedAwareCommand clearFilterCommand;
        IExecutionChangedAwareCommand appEditCommand;
        IExecutionChangedAwareCommand appDuplicateCommand;

        #endregion Private Members

        #region Properties

        [Import] AppsViewModel ViewModel { get; set; }

        [Import] AppEditViewModel EditViewModel { get; set; }

        /// <summary>
        /// Becomes true only after a successful load in Start and goes back to false on disconnect,
        /// so Start rebuilds the tree on its next call.
        /// </summary>
        bool IsInitialized { get; set; }

        /// <summary>
        /// The lazy getters never return null. Start assigns the backing fields directly with fresh
        /// dictionaries.
        /// </summary>
        Dictionary<int, App> AppEntities
        {
            get
            {
                if (appEntities == null)
                {
                    appEntities = new Dictionary<int, App>();
                }

                return appEntities;
            }
        }

        Dictionary<int, AppCategory> AppCategoryEntities
        {
            get
            {
                if (appCategoryEntities == null)
                {
                    appCategoryEntities = new Dictionary<int, AppCategory>();
                }

                return appCategoryEntities;
            }
        }

        Dictionary<int, AppTreeItemViewModel> AppViewModels
        {
            get
            {
                if (appViewModels == null)
                {
                    appViewModels = new Dictionary<int, AppTreeItemViewModel>();
                }

                return appViewModels;
            }
        }

        Dictionary<int, AppCategoryTreeViewItemModel> AppCategoryViewModels
        {
            get
            {
                if (appCategoryViewModels == null)
                {
                    appCategoryViewModels = new Dictionary<int, AppCategoryTreeViewItemModel>();
                }

                return appCategoryViewModels;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Opens the apps flyout, first loading and building the whole tree if it is not
        /// initialized. If loading throws, the error is shown and the method returns before opening
        /// the flyout, with IsInitialized still false, so the next call retries from scratch.
        /// </summary>
        public async Task Start()
        {
            if (!IsInitialized)
            {
                ViewModel.Reset();

                // Each SimpleCommand pairs a can-execute predicate with its handler. These are
                // created anew on every initialization, and the menu items and view models below
                // are rebuilt to use the new instances.
                moveToCategoryCommand = new SimpleCommand<object, object>(OnCanMoveCommand, OnMoveCommand);
                removeCommand = new SimpleCommand<object, object>(OnCanDeleteCommand, OnDeleteCommand);
                clearFilterCommand = new SimpleCommand<object, object>(OnCanClearFilter, OnClearFilter);
                switchRenameCommand = new SimpleCommand<object, object>(OnCanCategoryRenameCommand, OnCategoryRenameCommand);
                switchRenameCancelCommand = new SimpleCommand<object, object>(OnCanSwitchToEditCancelCommand, OnSwitchToEditCancelCommand);
                appCategoryAddCommand = new SimpleCommand<object, object>(OnCanAddCategoryCommand, OnAddCategoryCommand);
                appAddCommand = new SimpleCommand<object, object>(OnCanAddAppCommand, OnAddAppCommand);
                appCategoryRenameCommand = new SimpleCommand<object, object>(OnCanRenameCategoryCommand, OnRenameCategoryCommand);
                appEditCommand = new SimpleCommand<object, object>(OnCanAppEditCommand, OnAppEditCommand);
                appDuplicateCommand = new SimpleCommand<object, object>(OnCanAppDuplicateCommand, OnAppDuplicateCommand);

                ViewModel.AddCategoryCommand = appCategoryAddCommand;
                ViewModel.DeleteCommand = removeCommand;
                ViewModel.DuplicateCommand = appDuplicateCommand;
                // EditCommand and AppEditCommand are bound to the same command instance.
                ViewModel.EditCommand = appEditCommand;
                ViewModel.ClearFilterCommand = clearFilterCommand;
                ViewModel.AppEditCommand = appEditCommand;
                ViewModel.RenameCommand = appCategoryRenameCommand;

                // Cleared before refilling so that a repeated initialization does not duplicate
                // the menu entries in the shared collections.
                catMenuBinders.Clear();
                var binder = new MenuItemViewModel(Loc("ADD_CATEGORY")) { Command = appCategoryAddCommand, IconResource = "appbar_add", IsVectorIcon = true };
                catMenuBinders.Add(binder);
                binder = new MenuItemViewModel(Loc("ADD_APP")) { Command = appAddCommand, IconResource = "appbar_page_add", IsVectorIcon = true };
                catMenuBinders.Add(binder);
                binder = new MenuItemViewModel(Loc("RENAME")) { Command = appCategoryRenameCommand, Shortcut = "F2" };
                catMenuBinders.Add(binder);
                binder = new MenuItemViewModel(Loc("DELETE")) { Command = removeCommand, Shortcut = "DEL", IconResource = "appbar_minus", IsVectorIcon = true };
                catMenuBinders.Add(binder);

                appMenuBinders.Clear();
                binder = new MenuItemViewModel(Loc("EDIT")) { Command = appEditCommand, Shortcut = "CTRL+E", IconResource = "appbar_edit", IsVectorIcon = true };
                appMenuBinders.Add(binder);
                binder = new MenuItemViewModel(Loc("DUPLICATE")) { Command = appDuplicateCommand, Shortcut = "CTRL+D", IconResource = "appbar_page_copy", IsVectorIcon = true };
                appMenuBinders.Add(binder);
                binder = new MenuItemViewModel(Loc("DELETE")) { Command = removeCommand, Shortcut = "DEL", IconResource = "appbar_minus", IsVectorIcon = true };
                appMenuBinders.Add(binder);

                // A new Move root is created on every initialization and added last to both menus.
                // The move-to dictionary is replaced again after loading.
                moveToMenuBinders.Clear();
                moveMenuToBinder = new MenuItemViewModel(Loc("MOVE")){ IconResource = "appbar_folder", IsVectorIcon = true};
                catMenuBinders.Add(moveMenuToBinder);
                appMenuBinders.Add(moveMenuToBinder);

                // The null-coalescing assignment registers the flyout only once, even across
                // reloads after a disconnect.
                flyout = flyout ?? MainModule.RegisterFlyout();
                flyout.Header = LocUpper("APPS");
                flyout.Theme = FlyoutTheme.Adapt;
                flyout.Content = ViewModel.View;
                flyout.DataContext = ViewModel;

                // The progress dialog is closed on both the success and the failure path before
                // anything else is shown.
                var progress = await MessageService.ShowGettingConfigurationAsync();
                progress.SetIndeterminate();
                try
                {

                // Task.Run keeps the synchronous service calls off the UI thread. ToDictionary
                // throws on a duplicate Id, which the catch below reports.
                this.appCategoryEntities = await Task.Run(() =>
                    CurrentService.AppCategoryGet()
                    .ToDictionary(x => x.Id, y => y)
                );
                this.appEntities = await Task.Run(() =>
                    CurrentService.AppGet()
                    .ToDictionary(x => x.Id, y => y)
                );
                this.appCategoryViewModels = AppCategoryEntities
                    .Values
                    .Select(x => new AppCategoryTreeViewItemModel(x)
                    {
                        Binders = catMenuBinders,
                        RenameCancelCommand = switchRenameCancelCommand,
                        RenameCommand = switchRenameCommand
                    })
                    .ToDictionary(x => x.Id, y => y);
                this.appViewModels = AppEntities
                    .Values
                    .Select(x => new AppTreeItemViewModel(x)
                    {
                        Binders = appMenuBinders
                    })
                    .ToDictionary(x => x.Id, y => y);
                // The key is the category Id passed to the binder, so GetValueOrDefault never
                // falls back to 0 here.
                this.moveToMenuBinders = AppCategoryEntities
                    .Select(x => new IdMenuBinder(x.Value.Name, x.Value.Id)
                    {
                        Command = moveToCategoryCommand
                    })
                    .ToDictionary(x => x.ItemId.GetValueOrDefault(), y => y);
                 
                // The ROOT entry has no ItemId. OnMoveCommand reads that null as "move the
                // category to the top level", and OnCanMoveCommand disables it for apps.
                moveMenuToBinder.Children.Add(
                    new IdMenuBinder(Loc("ROOT"))
                    {
                        Command = moveToCategoryCommand
                    });
                moveMenuToBinder.Children.Add(
                    new IdMenuBinder(Loc("ROOT"))
                    {
                        IsSeperator = true
                    });

                // Only top-level categories are attached directly under the Move root; nested ones
                // hang under their parent's entry in the next loop.
                foreach (var category in AppCategoryEntities.Values.Where(x => x.ParentId.HasValue == false))
                {

                    var moveToMenuBinder = this.moveToMenuBinders[category.Id];
                    moveMenuToBinder.Children.Add(moveToMenuBinder);
                }

                // Attaches each nested category to its parent in both the tree and the move menu.
                // A ParentId missing from the loaded categories throws KeyNotFoundException, which
                // the catch reports.
                foreach (var category in AppCategoryEntities.Values.Where(x => x.ParentId.HasValue))
                {
                    this.appCategoryViewModels[category.ParentId.GetValueOrDefault()].Children.Add(
                        this.appCategoryViewModels[category.Id]);

                    this.moveToMenuBinders[category.ParentId.GetValueOrDefault()].Children.Add(
                       this.moveToMenuBinders[category.Id]);
                    
                }

                // Attaches apps to their categories and refreshes each category once all its apps
                // are in. An app whose AppCategoryId is not among the loaded categories ends up in
                // no tree node.
                foreach (var category in AppCategoryEntities.Values)
                {
                    var parentModel = this.appCategoryViewModels[category.Id];

                    this.AppEntities
                        .Where(x => x.Value.AppCategoryId == category.Id)
                        .Select(x =>
                           this.appViewModels[x.Key]).ToList().ForEach(x =>
                        {
                            parentModel.Children.Add(x);
                        });
                    parentModel.Refresh();
                }
                // Only root categories go into the view model's top-level list; nested categories
                // and apps are reached through Children.
                AppCategoryEntities.
                    Values
                    .Where(x => x.ParentId.HasValue == false)
                    .ToList()
                    .ForEach(x => { this.ViewModel.Add(this.appCategoryViewModels[x.Id]); });


                // Runs after the whole tree is assembled, so every category sees its final
                // children when it initializes.
                AppCategoryViewModels.Values.ToList()
                    .ForEach(x => { x.Initialize(); });
                }
                catch (Exception ex)
                {
                    await progress.CloseAsync();
                    await ShowErrorMessageAsync(ex);
                    return;
                }
                await progress.CloseAsync();
                this.IsInitialized = true;
                    
            }

            // Reached on every call, so an already loaded tree just reopens the flyout without any
            // service round-trip.
            flyout.IsOpen = true;
        }

        /// <summary>
        /// Runs after the 500 ms filter delay. Categories are refreshed in descending Id order, for
        /// example Ids {1, 2, 5} refresh as 5, 2, 1, and then the root view refreshes. Categories
        /// with visible children are expanded while a filter is set and collapsed once it is blank.
        /// </summary>
        void Refresh()
        {
            var categories = this.AppCategoryViewModels.Values.OrderByDescending(x => x.Id).ToList();
            categories.ForEach(x =>
            {
                x.Refresh();
            });
            ViewModel.Refresh();
             
            
            categories.Where(x =>x.ChildrenView.Count>0 ).ToList().ForEach(x =>
            {
                x.IsExpanded = !String.IsNullOrWhiteSpace(ViewModel.Filter);
            });

        }

        /// <summary>
        /// Filter predicate for the top-level items view. A blank filter shows everything.
        /// Otherwise a root item is shown only if its own filtered ChildrenView has items, or if
        /// one of its direct child categories has a non-empty ChildrenView. Items that are not
        /// TreeItemViewModelObservable are hidden.
        /// </summary>
        bool OnFilter(object item)
        {
            if (string.IsNullOrWhiteSpace(ViewModel.Filter))
            {
                return true;
            }

            var categoryModel = item as TreeItemViewModelObservable;
            if (categoryModel != null)
            {
                if (!categoryModel.ChildrenView.IsEmpty)
                {
                    return true;
                }

                foreach (var childCategory in categoryModel.Children.Where(x => x is AppCategoryTreeViewItemModel))
                {
                    if (!childCategory.ChildrenView.IsEmpty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Loads an app's image lazily when it is selected, and refreshes the can-execute state of
        /// the commands and menus that depend on the selection.
        /// </summary>
        async void OnViewModelSelectedChanged(object sender, SelectedChangeEventArgs<object> e)
        {
            var model = e.Current as AppTreeItemViewModel;
            if (model != null && model.Image == null)
            {
                try
                {
                    model.IsGettingImage = true;
                    // The 100 ms pause followed by the selection check skips the image load for
                    // apps the user only passes over. That early return also skips the can-execute
                    // refresh at the end of the method.
                    await Task.Delay(100);

                    if (ViewModel.SelectedItem != model)
                    {
                        return;
                    }
                    var image = await CurrentService.AppGetImageAsync(model.Id);
                    // When the service returns no image record, Image stays null, so the next
                    // selection of that app tries the load again.
                    model.Image = image?.Image;
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
                finally
                {
                    // Runs on the early return and on failure too, so the loading indicator never
                    // stays on.
                    model.IsGettingImage = false;
                }
            }

            appDuplicateCommand?.RaiseCanExecuteChanged();
            appEditCommand?.RaiseCanExecuteChanged();
            appCategoryRenameCommand?.RaiseCanExecuteChanged();
            appAddCommand?.RaiseCanExecuteChanged();
            catMenuBinders?.BinderRaiseExecChanged();
            appMenuBinders?.BinderRaiseExecChanged();
        }

        /// <summary>
        /// Reacts only to Filter changes. The text is wrapped as a case-insensitive "*text*"
        /// wildcard, for example "note" becomes "*note*", and blank text becomes "*". The pattern
        /// goes to the categories at once, while the tree refresh is delayed.
        /// </summary>
        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.Filter))
            {
                var v = ViewModel.Filter;
                this.appFilter = new Wildcard(string.IsNullOrWhiteSpace(v) ? "*" : "*" + v + "*", RegexOptions.IgnoreCase);

                AppCategoryViewModels.Values.ToList().ForEach(x => { x.Filter = appFilter; });

                if (refreshAction == null)
                {
                    refreshAction = DeferredAction.Create(Refresh);
                }

                refreshAction.Defer(TimeSpan.FromMilliseconds(500));
                ViewModel.ClearFilterCommand?.RaiseCanExecuteChanged();
            }
        }

        #region Commands

        bool OnCanClearFilter(object param)
        {
            return true;
        }

        /// <summary>
        /// Setting Filter to null reaches OnViewModelPropertyChanged only if the view model raises
        /// PropertyChanged for it.
        /// </summary>
        void OnClearFilter(object param)
        {
            ViewModel.Filter = null;
        }

        bool OnCanAddCategoryCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Creates a category on the service, inserts it into the tree, selects it and puts it
        /// straight into name editing. A string parameter that parses to 1 forces a root category.
        /// A non-numeric string makes int.Parse throw, and the catch reports it.
        /// </summary>
        async void OnAddCategoryCommand(object param)
        {
            try
            {
                var isRoot = param != null && param is string && int.Parse(param.ToString()) == 1;

                var newItemName = Loc("ITEM_NEW_CATEGORY");
                var newEntity = new AppCategory()
                {
                    Name = newItemName,
                };

                // Without the root flag, the new category goes under the selected item only if
                // that item is a category; otherwise ParentId stays null and it becomes a root.
                if (!isRoot)
                {
                    var parent = ViewModel.SelectedItem as AppCategoryTreeViewItemModel;
                    if (parent != null)
                    {
                        newEntity.ParentId = parent.Id;
                    }
                }

                await CurrentService.AppCategoryAddAsync(newEntity);

                // Marked as added-as-new so that committing the rename refreshes the parent even
                // when the default name is kept unchanged.
                var model = OnCategoryAddInternal(newEntity, true);

                // Select
                model.ExpandAndSelect(AppCategoryViewModels.Values);
                // The short pause after selecting lets the selection settle before the item
                // switches into edit mode.
                await Task.Delay(50);

                model.IsEditing = true;
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Enabled only while a category is selected, which also keeps SelectedItemOfType in the
        /// handler from meeting an app.
        /// </summary>
        bool OnCanRenameCategoryCommand(object param)
        {
            return ViewModel.SelectedItem is AppCategoryTreeViewItemModel;
        }

        void OnRenameCategoryCommand(object param)
        {
            ViewModel.SelectedItemOfType<AppCategoryTreeViewItemModel>().IsEditing = true;
        }

        bool OnCanDeleteCommand(object param)
        {
            return ViewModel.SelectedItem != null;
        }

        /// <summary>
        /// Deletes the selected category or app after confirmation, first on the service and then
        /// locally. A category with any child, whether a subcategory or an app, is refused with a
        /// message.
        /// </summary>
        async void OnDeleteCommand(object param)
        {
            try
            {
                var model = ViewModel.SelectedItem as AppCategoryTreeViewItemModel;
                if (model != null)
                {
                    if (model.Children.Count > 0)
                    {
                        await MessageService.ShowMessageAsync(Loc("ATTENTION"), Loc("CATEGORY_NOT_EMPTY"));
                        return;
                    }
                    else
                    {
                        var categoryId = model.Id;
                        var parentId = model.ParentId;
                        var name = model.Name;
                        // Only the Left dialog result proceeds with the removal. Any other result
                        // leaves both the service and the tree untouched.
                        if (await MessageService.ShowDeleteSingleMessageAsync(name) == ManagerMessageDialogResult.Left)
                        {
                            await CurrentService.AppCategoryRemoveAsync(categoryId);
                            OnCategoryRemoveInternal(categoryId, parentId);
                        }
                    }
                }

                // After a category is removed its parent becomes the selection, so this app branch
                // does not also fire for the same command.
                var appModel = ViewModel.SelectedItem as AppTreeItemViewModel;
                if (appModel != null)
                {
                    var appId = appModel.Id;
                    var appName = appModel.Name;

                    if (await MessageService.ShowDeleteSingleMessageAsync(appName) == ManagerMessageDialogResult.Left)
                    {
                        await CurrentService.AppRemoveAsync(appId);
                        OnAppRemoveInternal(appId);
                    }
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Decides per move-menu entry whether it is enabled. For a category, it returns false when
        /// both the target and the category are root, and otherwise when the target is the category
        /// itself. For example, a root category 4 gets ROOT false, entry 4 false and entry 7 true.
        /// </summary>
        bool OnCanMoveCommand(object param)
        {
            var menu = param as IdMenuBinder;

            if (menu != null)
            {
                // Can't move category to Root if it is root.
                var cat = ViewModel.SelectedItem as AppCategoryTreeViewItemModel;
                if (cat != null)
                {
                    if (menu.ItemId != null || cat.ParentId != null)
                    {
                        return cat.Id != menu.ItemId;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    var app = ViewModel.SelectedItem as AppTreeItemViewModel;
                    if (app != null)
                    {
                        // Apps can't live at the top level, so the ROOT entry is disabled for
                        // them.
                        if (menu.ItemId == null)
                        {
                            return false;
                        }
                        // An entry with subcategories stays enabled even when it is the app's
                        // current category, so its submenu can still be opened; picking it then is
                        // a no-op in OnMoveCommand.
                        if (menu.Children.Count > 0)
                        {
                            return true;
                        }
                        return menu.ItemId != app.AppCategoryId;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the selected category under the chosen entry, or to root when ItemId is null, or
        /// moves the selected app to the chosen category. It repeats the can-execute checks as
        /// no-op returns, then updates the service before the local structures.
        /// </summary>
        async void OnMoveCommand(object param)
        {
            try
            {
                var menu = param as IdMenuBinder;
                if (menu != null)
                {
                    var newCategoryId = menu.ItemId;

                    var cat = ViewModel.SelectedItem as AppCategoryTreeViewItemModel;
                    if (cat != null)
                    {
                        var categoryId = cat.Id;
                        var previousParentId = cat.ParentId;

                        if (newCategoryId == previousParentId)
                        {
                            return;
                        }
                        if (newCategoryId == categoryId)
                        {
                            return;
                        }

                        await CurrentService.AppCategoryMoveAsync(categoryId, newCategoryId);
                        OnCategoryMoveInternal(categoryId, newCategoryId, previousParentId);
                    }
                    else if (ViewModel.SelectedItem is AppTreeItemViewModel app)
                    {
                        if (newCategoryId == null)
                        {
                            return;
                        }

                        int appId = app.Id;
                        var oldCategoryId = app.AppCategoryId;

                        if (newCategoryId == oldCategoryId)
                        {
                            return;
                        }

                        // newCategoryId was checked for null above, so Value can't throw here.
                        await CurrentService.AppMoveAsync(app.Id, newCategoryId.Value);

                        OnAppMoveInternal(appId, newCategoryId.Value, oldCategoryId);
                    }
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        bool OnCanAddAppCommand(object param)
        {
            return ViewModel.SelectedItem is AppCategoryTreeViewItemModel;
        }

        /// <summary>
        /// Creates an app with an empty image linked back to it in the selected category, adds it
        /// on the service, inserts and selects it in the tree, then opens the editor on it. If no
        /// category is selected, parent.Id throws, and the catch reports it.
        /// </summary>
        async void OnAddAppCommand(object param)
        {
            try
            {
                var parent = ViewModel.SelectedItem as AppCategoryTreeViewItemModel;
                var entity = new App()
                {
                    Image = new AppImage(),
                    CreatedTime = DateTime.Now
                };
                entity.Image.App = entity;
                entity.AppCategoryId = parent.Id;
                entity.Title = Loc("ITEM_NEW_APP");

                await CurrentService.AppAddAsync(entity);

                var model = OnAppAddInternal(entity);
                model.ExpandAndSelect(AppCategoryViewModels.Values);
                // OpenAppEditor reads the app Id from the selection, so the new model must be
                // selected before the call.
                ViewModel.SelectedItem = model;


                await OpenAppEditor();
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Disabled while an edit session is running, so a second editor can't be opened over the
        /// first.
        /// </summary>
        bool OnCanAppEditCommand(object param)
        {
            return !EditViewModel.IsEditing && ViewModel.SelectedItem is AppTreeItemViewModel;
        }

        async void OnAppEditCommand(object param)
        {
            await OpenAppEditor();
        }

        /// <summary>
        /// Loads the full app graph plus every deployment, personal file, license, enterprise and
        /// task for the editor. It swaps the flyout to the edit view and awaits BeginEdit until
        /// editing ends, then swaps back and copies any accepted result into the tree and the
        /// entity cache. IsEnumerating stays true until the finally block.
        /// </summary>
        async Task OpenAppEditor()
        {
            try
            {
                ViewModel.IsEnumerating = true;

                EditViewModel.ResetCommands();

                appAddCommand.RaiseCanExecuteChanged();

                EditViewModel.Reset();

                // The cast yields null when the selection is not an app, and reading Id then
                // throws into the catch below.
                var appId = (ViewModel.SelectedItem as AppTreeItemViewModel).Id;
                var appEntity = await CurrentService.AppGetGraphAsync(appId);

                // Each list is turned into an Id-keyed dictionary, so a duplicate Id throws before
                // the editor opens.
                var deploymentEntities =
                    (await CurrentService.DeploymentGetAsync()).ToDictionary(x => x.Id, y => y);

                var personalFileEntities =
                    (await CurrentService.PersonalFileGetAsync()).ToDictionary(x => x.Id, y => y);

                var licenseEntities =
                    (await CurrentService.LicenseGetAsync()).ToDictionary(x => x.Id, y => y);

                var enterpriseEntities =
                    (await CurrentService.AppEnterpriseGetAsync()).ToDictionary(x => x.Id, y => y);

                var taskEntities = (await CurrentService.TaskGetAsync()).ToDictionary(x => x.Id, y => y);

                AppEditTreeItemViewModel model;
                model = EditViewModel.Initalize(appEntity,
                    enterpriseEntities.Values,
                    deploymentEntities.Values,
                    personalFileEntities.Values,
                    licenseEntities.Values,
                    taskEntities.Values);
                model.Initialize();
                EditViewModel.Add(model);
                model.ExpandAll();

                model.IsSelected = true;

                // Now to the edit..

                flyout.DataContext = EditViewModel;
                flyout.Content = EditViewModel.View;
                (model).Enterprises.ResetCommands();

                // Execution pauses here for the whole edit session; the lines after it run once
                // editing is over.
                await EditViewModel.BeginEdit();

                flyout.Content = ViewModel.View;
                flyout.DataContext = ViewModel;

                // An accepted edit replaces both the view model's data, through FromSource, and
                // the cached entity. The indexer throws if that Id is not in AppViewModels.
                if (EditViewModel.Result)
                {
                    var savedOrDeleted = EditViewModel.EditedEntity;
                    AppViewModels[savedOrDeleted.Id].FromSource(savedOrDeleted);
                    AppEntities[savedOrDeleted.Id] = savedOrDeleted;
                }

                // Applied after EditedEntity, so when both are set the last accepted entity is
                // what remains in the tree and the cache.
                if (EditViewModel.LastAcceptedEntity != null)
                {
                    var savedOrDeleted = EditViewModel.LastAcceptedEntity;
                    AppViewModels[savedOrDeleted.Id].FromSource(savedOrDeleted);
                    AppEntities[savedOrDeleted.Id] = savedOrDeleted;
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
            finally
            {
                ViewModel.IsEnumerating = false;
            }
        }

        bool OnCanAppDuplicateCommand(object param)
        {
            return ViewModel.SelectedItem is AppTreeItemViewModel;
        }

        /// <summary>
        /// Duplicates the selected app by fetching its full graph, zeroing Ids and issuing new
        /// Guids so that AppAddAsync stores a new copy, then inserting it into the same category
        /// and selecting it. The title gets a localized suffix, for example "Editor" becomes
        /// "Editor (&lt;DUPLICATE&gt;)".
        /// </summary>
        async void OnAppDuplicateCommand(object param)
        {
            try
            {
                ViewModel.IsEnumerating = true;

                var app = ViewModel.SelectedItem as AppTreeItemViewModel;

                var appEntity = await CurrentService.AppGetGraphAsync(app.Id);

                // Reset Ids and other propeties as duplicate entity
                appEntity.Title = $"{appEntity.Title} ({Loc("DUPLICATE")})";
                appEntity.Id = 0;
                appEntity.Guid = Guid.NewGuid();
                if (appEntity.Image != null)
                {
                    appEntity.Image.Id = 0;
                }
                // ToList is needed because ForEach is a List<T> method, whatever collection type
                // the graph exposes.
                appEntity.AppLinks.ToList().ForEach(x =>
                {
                    x.Guid = Guid.NewGuid();
                    x.AppId = 0;
                });
                appEntity.AppExes.ToList().ForEach(executable =>
                {
                    executable.Id = 0;
                    executable.Guid = Guid.NewGuid();
                    // Each link row is repointed to the new executable (AppExeId 0) and its
                    // reference to the shared task, deployment, personal file or license is set to
                    // null; the same happens for the three loops below.
                    executable.Tasks.ToList().ForEach(task =>
                    {
                        task.TaskBase = null;
                        task.AppExeId = 0;
                    });

                    executable.Deployments.ToList().ForEach(deployment =>
                    {
                        deployment.Deployment = null;
                        deployment.AppExeId = 0;
                    });

                    executable.PersonalFiles.ToList().ForEach(personalFile =>
                    {
                        personalFile.PersonalFile = null;
                        personalFile.AppExeId = 0;
                    });

                    executable.Licenses.ToList().ForEach(license =>
                    {
                        license.License = null;
                        license.AppExeId = 0;
                    });
                    executable.AppExeCdImages.ToList().ForEach(cdImage =>
                    {
                        cdImage.AppExeId = 0;
                        cdImage.Guid = Guid.NewGuid();
                    });
                    if (executable.Image != null)
                    {
                        executable.Image.Id = 0;
                    }
                });

                await CurrentService.AppAddAsync(appEntity);

                // The entity's Id after AppAddAsync is the key used in the local dictionaries.
                OnAppAddInternal(appEntity).ExpandAndSelect(AppCategoryViewModels.Values);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
            finally
            {
                ViewModel.IsEnumerating = false;
            }
        }

        bool OnCanCategoryRenameCommand(object param)
        {
            return ViewModel.SelectedItem is AppCategoryTreeViewItemModel;
        }

        /// <summary>
        /// Commits an inline category rename. Only a model still in editing mode is handled, so a
        /// second commit after editing ended does nothing. A valid changed name is saved through
        /// the service, and an invalid one is reverted to the cached name. The parent, or the root
        /// list, is refreshed and the move menu header updated when the name changed or the
        /// category was just created.
        /// </summary>
        async void OnCategoryRenameCommand(object param)
        {
            var model = param as AppCategoryTreeViewItemModel;
            if (model != null)
            {
                if (!model.IsEditing)
                {
                    return;
                }

                try
                {
                    var wasAddedAsNew = model.IsAddedAsNew;
                    model.IsAddedAsNew = false;

                    var categoryId = model.Id;
                    // The indexer throws KeyNotFoundException if the category is not cached, and
                    // the catch reports it.
                    var entity = appCategoryEntities[model.Id];

                    var newName = model.Name;
                    var oldName = entity.Name;

                    if (model.IsValid)
                    {
                        if (newName != oldName)
                        {
                            entity.Name = newName;
                            await CurrentService.AppCategoryUpdateAsync(entity);
                        }
                    }
                    else
                    {
                        // Revert To Name 
                        model.Name = oldName;
                    }

                    if (newName != oldName || wasAddedAsNew)
                    {
                        // force to refresh children (move command)
                        var parent = model.ParentId != null ? appCategoryViewModels[model.ParentId.GetValueOrDefault()] : null;
                        if (parent != null)
                        {
                            parent.Refresh();
                        }
                        else
                        {
                            ViewModel.Refresh();
                        }

                        moveToMenuBinders[categoryId].Header = newName;
                    }
                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
                finally
                {
                    // Editing always ends, even when the service update fails.
                    model.IsEditing = false;
                }
            }
        }

        bool OnCanSwitchToEditCancelCommand(object param)
        {
            return ViewModel.SelectedItem is AppCategoryTreeViewItemModel;
        }

        /// <summary>
        /// Cancels an inline rename by restoring the cached name. A category just created keeps the
        /// default name it was stored with, and its added-as-new mark is cleared. The parent or
        /// root list is refreshed as on commit.
        /// </summary>
        async void OnSwitchToEditCancelCommand(object param)
        {
            var model = param as AppCategoryTreeViewItemModel;
            if (model != null)
            {
                try
                {
                    var categoryId = model.Id;
                    var oldEntity = appCategoryEntities[model.Id];

                    model.Name = oldEntity.Name;
                    model.IsEditing = false;

                    model.IsAddedAsNew = false;

                    // force to refresh children (move command)
                    var parent = model.ParentId != null ? appCategoryViewModels[model.ParentId.GetValueOrDefault()] : null;
                    if (parent != null)
                    {
                        parent.Refresh();
                    }
                    else
                    {
                        ViewModel.Refresh();
                    }
                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
            }
        }

        #endregion Commands

        #region Internal Methods

        /// <summary>
        /// Registers a category in all three category structures and places its tree node and
        /// move-menu entry under its parent, or at root. Dictionary.Add throws ArgumentException on
        /// a duplicate Id, and a ParentId that is not loaded throws KeyNotFoundException. The
        /// parent must therefore be added first.
        /// </summary>
        AppCategoryTreeViewItemModel OnCategoryAddInternal(AppCategory cat, bool addedAsNew = false)
        {
            this.appCategoryEntities.Add(cat.Id, cat);
            var model = new AppCategoryTreeViewItemModel(cat)
            {
                IsAddedAsNew = addedAsNew,
                RenameCommand = switchRenameCommand,
                RenameCancelCommand = switchRenameCancelCommand,
                Binders = this.catMenuBinders
            };

            this.appCategoryViewModels.Add(model.Id, model);

            var binder = new IdMenuBinder(cat.Name, cat.Id)
            {
                Command = moveToCategoryCommand
            };
            this.moveToMenuBinders.Add(cat.Id, binder);

            var parentViewModel = cat.ParentId.HasValue ? appCategoryViewModels[cat.ParentId.Value] : null;

            var rootOrParent = !cat.ParentId.HasValue ? moveMenuToBinder : moveToMenuBinders[cat.ParentId.Value];
            rootOrParent.Children.Add(binder);

            if (parentViewModel != null)
            {
                parentViewModel.Children.Add(model);
                model.Parent = parentViewModel;
            }
            else
            {
                this.ViewModel.Add(model);
            }

            // Refreshes the menu level that received the entry, either the Move root or the
            // parent's entry.
            rootOrParent.Refresh();

            return model;
        }

        /// <summary>
        /// Caches the app, creates its view model with the shared app menu and attaches it to its
        /// category, which must already be in AppCategoryViewModels. A duplicate app Id makes
        /// Dictionary.Add throw.
        /// </summary>
        AppTreeItemViewModel OnAppAddInternal(App entity)
        {
            this.AppEntities.Add(entity.Id, entity);
            var model = new AppTreeItemViewModel(entity);
            this.appViewModels.Add(entity.Id, model);

            var parent = this.AppCategoryViewModels[entity.AppCategoryId];
            model.Binders = appMenuBinders;
            model.Parent = parent;
            parent.Children.Add(model);
            parent.Refresh();
            return model;
        }

        /// <summary>
        /// Removes a category from the entity cache, the move menu and the tree, then selects and
        /// expands its parent. A root category has no parent, so nothing gets selected after its
        /// removal.
        /// </summary>
        void OnCategoryRemoveInternal(int categoryId, int? parentId)
        {
            appCategoryEntities.Remove(categoryId);
            var categoryModel = appCategoryViewModels[categoryId];

            var binder = moveToMenuBinders[categoryId];
            moveToMenuBinders.Remove(categoryId);
            // The parent's move entry is looked up only after removing the category's own key; a
            // null parent means the entry sat directly under the Move root.
            var rootOrBinder = parentId != null ? moveToMenuBinders[parentId.GetValueOrDefault()] : moveMenuToBinder;
            rootOrBinder.Children.Remove(binder);

            var parentModel = parentId != null ? appCategoryViewModels[parentId.GetValueOrDefault()] : null;
            if (parentModel == null)
            {
                ViewModel.Remove(categoryModel);
            }
            else
            {
                parentModel.Children.Remove(categoryModel);
            }

            // Select
            parentModel?.ExpandAndSelect(AppCategoryViewModels.Values);
        }

        /// <summary>
        /// Removes the app from the entity cache and from its category's children, finding the
        /// category through the cached entity before that entity leaves the dictionary.
        /// </summary>
        void OnAppRemoveInternal(int appId)
        {
            var entity = appEntities[appId];
            appEntities.Remove(appId);

            var model = appViewModels[appId];
            var categoryModel = appCategoryViewModels[entity.AppCategoryId];

            categoryModel.Children.Remove(model);
        }

        /// <summary>
        /// Reparents a category in the cache, the move menu and the tree, then selects it. For
        /// example, moving 7 from parent 3 to root takes its entry out of entry 3's children and
        /// puts it under the Move root. Its model leaves category 3's children and joins the root
        /// Items with Parent null.
        /// </summary>
        void OnCategoryMoveInternal(int categoryId, int? newParentId, int? previousParentId)
        {
            appCategoryEntities[categoryId].ParentId = newParentId;

            var model = appCategoryViewModels[categoryId];
            model.ParentId = newParentId;
            var binder = moveToMenuBinders[categoryId];

            var previousParent = previousParentId != null ? appCategoryViewModels[previousParentId.GetValueOrDefault()] : null;
            var newParent = newParentId != null ? appCategoryViewModels[newParentId.GetValueOrDefault()] : null;

            var oldRootOrParentBinder = previousParentId != null ? moveToMenuBinders[previousParentId.GetValueOrDefault()] : moveMenuToBinder;
            var newRootOrParentBinder = newParentId != null ? moveToMenuBinders[newParentId.GetValueOrDefault()] : moveMenuToBinder;

            oldRootOrParentBinder.Children.Remove(binder);
            newRootOrParentBinder.Children.Add(binder);

            if (previousParent == null)
            {
                ViewModel.Remove(model);
            }
            else
            {
                previousParent.Children.Remove(model);
            }

            if (newParent == null)
            {
                ViewModel.Items.Add(model);
                model.Parent = null;
            }
            else
            {
                newParent.Children.Add(model);
                model.Parent = newParent;
            }
            newRootOrParentBinder.Refresh();

            model.ExpandAndSelect(AppCategoryViewModels.Values);
        }

        /// <summary>
        /// Moves an app between two existing categories. It updates the cached entity, the view
        /// model's category and parent, and both children lists, then refreshes the new parent and
        /// selects the app.
        /// </summary>
        void OnAppMoveInternal(int appId, int newCategoryId, int oldCategoryId)
        {
            var oldParentModel = appCategoryViewModels[oldCategoryId];
            var newParentModel = appCategoryViewModels[newCategoryId];
            var viewModel = appViewModels[appId];

            this.appEntities[appId].AppCategoryId = newCategoryId;

            viewModel.AppCategoryId = newCategoryId;
            viewModel.Parent = newParentModel;


            oldParentModel.Children.Remove(viewModel);
            newParentModel.Children.Add(viewModel);

            newParentModel.Refresh();

            viewModel.ExpandAndSelect(AppCategoryViewModels.Values);
        }

        #endregion Internal Methods

        #endregion Methods

        #region Overrides

        /// <summary>
        /// Hooks the view model events and the root filter predicate once, at import time, so that
        /// re-running Start after a disconnect does not attach duplicate handlers.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            ViewModel.SelectedChanged += OnViewModelSelectedChanged;

            var viewAware = ViewModel.ItemsView;
            viewAware.Filter += OnFilter;
        }

        /// <summary>
        /// On a disconnect the tree is marked stale so that the next Start reloads it, and any open
        /// app edit is ended with false.
        /// </summary>
        protected override void OnServiceConnectionStateChanged(object sender, SharedLib.Dispatcher.DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);


            if (!e.IsConnected)
            {
                IsInitialized = false;
                EditViewModel.EndEdit(false);
            }
        }

        #endregion Overrides
    }
}
