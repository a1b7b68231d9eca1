/*
 * Keeps a registry of menu items grouped into named areas. One dictionary maps each menu key to
 * its item, and another maps each area key to an observable collection of that area's top-level
 * items. CreateMenu builds an item and attaches it either to an area's collection or to the
 * Children of an existing item, and DeleteMenu undoes this depth-first. A key can name an area or
 * an item but not both. Lookups and changes run under opLock, which also guards the area
 * collections for WPF binding.
 */
using Manager.ViewModels;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.Services
{
    [Export]
    [Export(typeof(IManagerMenuService))]
    public class MenuService : IManagerMenuService
    {
        [ImportingConstructor]
        public MenuService()
        {
        }

        /// <summary>
        /// Every registered menu item, top-level or nested, by its key. Keys stay unique because
        /// Dictionary.Add throws on a duplicate.
        /// </summary>
        private Dictionary<string, IManagerMenuItemViewModel> menuStore;
        /// <summary>
        /// Maps each area key to the live collection of that area's top-level items; callers
        /// receive this same collection instance.
        /// </summary>
        private Dictionary<string, ObservableCollection<IManagerMenuItemViewModel>> menuAreaStore;
        /// <summary>
        /// One lock for both stores and the area collections. Monitor locks are re-entrant, so
        /// CreateMenu and DeleteMenu can call GetMenuItem, EnsureMenuAreaStore and themselves while
        /// holding it.
        /// </summary>
        private object opLock = new object();

        private void InternalAdd(IManagerMenuItemViewModel binder, string menuKey)
        {
            if (binder == null)
            {
                throw new ArgumentNullException("binder");
            }
            if (string.IsNullOrWhiteSpace(menuKey))
            {
                throw new ArgumentNullException("menuKey");
            }

            // A duplicate key throws ArgumentException here, before the caller attaches the item
            // anywhere.
            this.MenuStore.Add(menuKey, binder);
        }

        private void InternalAddRootMenu(IManagerMenuItemViewModel binder, string menuKey, string areaKey)
        {
            if (binder == null)
            {
                throw new ArgumentNullException("binder");
            }

            if (string.IsNullOrWhiteSpace(areaKey))
            {
                throw new ArgumentNullException("areaKey");
            }

            this.InternalAdd(binder, menuKey);
            // Runs after InternalAdd, so a duplicate key leaves the area collection untouched.
            this.EnsureMenuAreaStore(areaKey).Add(binder);
        }

        private Dictionary<string, IManagerMenuItemViewModel> MenuStore
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the dictionary
                // exists, and the inner test stops two threads from each creating one.
                if (this.menuStore == null)
                {
                    lock (this.opLock)
                    {
                        if (this.menuStore == null)
                        {
                            this.menuStore = new Dictionary<string, IManagerMenuItemViewModel>();
                        }
                    }
                }
                return this.menuStore;
            }
        }

        private Dictionary<string, ObservableCollection<IManagerMenuItemViewModel>> MenuAreaStore
        {
            get
            {
                if (this.menuAreaStore == null)
                {
                    lock (this.opLock)
                    {
                        if (this.menuAreaStore == null)
                        {
                            this.menuAreaStore = new Dictionary<string, ObservableCollection<IManagerMenuItemViewModel>>();
                        }
                    }
                }
                return this.menuAreaStore;
            }
        }

        public ManagerMenuItemViewModel CreateMenuItem(string header, bool isCheckable = false, string iconResource = null,
            Func<object, bool> canExecuteAction = null, Action<object> executeAction = null, object parameter = null)
        {
            // A new GUID string becomes the key. Like the other overload, this only builds the
            // item and registers nothing.
            return this.CreateMenuItem(Guid.NewGuid().ToString(), header, isCheckable, iconResource,
                canExecuteAction, executeAction, parameter);
        }

        public ManagerMenuItemViewModel CreateMenuItem(string menuKey, string header, bool isCheckable = false, string iconResource = null,
            Func<object, bool> canExecuteAction = null, Action<object> executeAction = null, object parameter = null)
        {
            if (string.IsNullOrWhiteSpace(menuKey))
            {
                throw new ArgumentNullException("menuKey");
            }

            // Builds the item only, with nothing added to the stores. The header goes both to the
            // constructor and to Header, and IsVectorIcon is always true.
            return new ManagerMenuItemViewModel(header)
            {
                Key = menuKey,
                Header = header,
                IconResource = iconResource,
                Command = new ClaimAwareCommand<object, object>(canExecuteAction, executeAction),
                IsCheckable = isCheckable,
                CommandParameter = parameter,
                IsVectorIcon = true
            };
        }

        public IList<IManagerMenuItemViewModel> EnsureMenuAreaStore(string areaKey)
        {
            if (string.IsNullOrWhiteSpace(areaKey))
            {
                throw new ArgumentNullException("areaKey");
            }

            lock (this.opLock)
            {
                // An area key must not already be a menu key, which keeps the two key spaces
                // apart.
                if (this.MenuStore.ContainsKey(areaKey))
                {
                    throw new ArgumentException(string.Format("Specified area key {0} is already used for menu item.", areaKey), "areaKey");
                }

                ObservableCollection<IManagerMenuItemViewModel> binders;
                if (!this.MenuAreaStore.TryGetValue(areaKey, out binders))
                {
                    binders = new ObservableCollection<IManagerMenuItemViewModel>();
                    // Lets WPF bindings read and observe this collection while other threads
                    // change it under opLock.
                    System.Windows.Data.BindingOperations.EnableCollectionSynchronization(binders, this.opLock);
                    this.MenuAreaStore.Add(areaKey, binders);
                }

                return binders;
            }
        }

        public IEnumerable<IManagerMenuItemViewModel> GetMenus(string areaKey)
        {
            // Reading an unknown area creates it empty rather than failing.
            return this.EnsureMenuAreaStore(areaKey);
        }

        public IManagerMenuItemViewModel GetMenuItem(string menuKey)
        {
            if (string.IsNullOrWhiteSpace(menuKey))
            {
                throw new ArgumentNullException("menuKey");
            }

            lock (this.opLock)
            {
                // The indexer throws KeyNotFoundException for an unknown key.
                return this.MenuStore[menuKey];
            }
        }

        public bool TryGetMenuItem(string menuKey, out IManagerMenuItemViewModel menuItem)
        {
            lock (this.opLock)
            {
                // A null key makes TryGetValue throw ArgumentNullException; an unknown key returns
                // false and leaves menuItem null.
                return this.MenuStore.TryGetValue(menuKey, out menuItem);
            }
        }

        public IEnumerable<IManagerMenuItemViewModel> CreateMenuArea(string areaKey)
        {
            return this.EnsureMenuAreaStore(areaKey);
        }

        public IManagerMenuItemViewModel CreateMenu(string parentKey, string menuKey, string header, bool isCheckable,
            string iconResource, Func<object, bool> canExecuteAction, Action<object> executeAction, object parameter)
        {
            if (string.IsNullOrWhiteSpace(parentKey))
            {
                throw new ArgumentNullException("parentKey");
            }
            if (string.IsNullOrWhiteSpace(menuKey))
            {
                throw new ArgumentNullException("menuKey");
            }

            lock (this.opLock)
            {
                // The new key must not already name an area.
                if (this.MenuAreaStore.ContainsKey(menuKey))
                {
                    throw new ArgumentException(string.Format("Specified menu key {0} is already set for menu area.", menuKey), "menuKey");
                }

                ManagerMenuItemViewModel binder = this.CreateMenuItem(menuKey, header, isCheckable,
                    iconResource, canExecuteAction, executeAction, parameter);
                binder.ParentKey = parentKey;

                // Trace: with an area "Main", CreateMenu("Main", "File", "File") registers File
                // and appends it to Main's collection. CreateMenu("File", "Open", "Open") then
                // finds no area named File, so it looks File up, adds Open to File's Children and
                // sets Open's ParentId to File's Id.
                if (this.MenuAreaStore.ContainsKey(parentKey))
                {
                    this.InternalAddRootMenu(binder, menuKey, parentKey);
                }
                else
                {
                    // A parent that is neither an area nor a registered item makes GetMenuItem
                    // throw KeyNotFoundException.
                    MenuItemViewModel parentBinder = this.GetMenuItem(parentKey) as MenuItemViewModel;
                    this.InternalAdd(binder, menuKey);
                    parentBinder.Children.Add(binder);
                    binder.ParentId = parentBinder.Id;
                }

                return binder;
            }
        }

        public IManagerMenuItemViewModel CreateMenu(string parentKey)
        {
            // Uses a GUID key and a null header.
            return this.CreateMenu(parentKey, Guid.NewGuid().ToString(), null);
        }

        public IManagerMenuItemViewModel CreateMenu(string parentKey, string menuKey, string header)
        {
            return this.CreateMenu(parentKey, menuKey, header, false, null, null, null, null);
        }

        public IManagerMenuItemViewModel CreateMenu(string parentKey, string menuKey, string header, bool isCheckable)
        {
            return this.CreateMenu(parentKey, menuKey, header, isCheckable, null, null, null, null);
        }

        public IManagerMenuItemViewModel CreateMenu(string parentKey, string menuKey, string header, bool isCheckable, string iconResource)
        {
            return this.CreateMenu(parentKey, menuKey, header, isCheckable, iconResource, null, null, null);
        }

        public IManagerMenuItemViewModel CreateMenu(string parentKey, string menuKey, string header, bool isCheckable, string iconResource, Func<object, bool> canExecuteAction, Action<object> executeAction)
        {
            return this.CreateMenu(parentKey, menuKey, header, isCheckable, iconResource, canExecuteAction, executeAction, null);
        }

        public void DeleteMenu(string menuKey)
        {
            lock (this.opLock)
            {
                // Area keys are refused, so areas themselves are never removed by this method.
                if (this.MenuAreaStore.ContainsKey(menuKey))
                {
                    throw new ArgumentException(string.Format("Specified menu key {0} is a menu area.", menuKey), "menuKey");
                }

                var binder = this.GetMenuItem(menuKey);
                // Children are copied to a list first, because each recursive DeleteMenu removes a
                // child from this same Children collection while the loop runs. Grandchildren go
                // first, so the tree is cleared depth-first.
                binder.Children.OfType<IManagerMenuItemViewModel>().ToList().ForEach(x =>
                {
                    this.DeleteMenu(x.Key);
                });

                // Detaches the item from wherever CreateMenu attached it: its area's collection or
                // its parent item's Children.
                if (this.MenuAreaStore.ContainsKey(binder.ParentKey))
                {
                    this.MenuAreaStore[binder.ParentKey].Remove(binder);
                }
                else
                {
                    MenuItemViewModel parentBinder = this.GetMenuItem(binder.ParentKey) as MenuItemViewModel;
                    parentBinder.Children.Remove(binder as ManagerMenuItemViewModel);
                }

                // Removed from the key store last, after all its descendants and the link from its
                // parent are gone.
                this.MenuStore.Remove(menuKey);
            }
        }
    }
}
