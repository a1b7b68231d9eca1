/*
 * Drives checking out assets to a user by splitting one Items list into two filtered views. The
 * base view shows assets of the selected type that are enabled, not in use and not yet picked.
 * UserAssetsView shows the picked ones that are still enabled and unused. The AddedAssets id set
 * is what moves an asset between the two views. Add and remove change the set, refresh both views
 * and reset commands so availability is re-evaluated. A new instance is created per import, so
 * each checkout starts with an empty set.
 */
using Welvinex.DAL.Entities;
using Manager.ViewModels;
using Manager.Views;
using Manager.Views.Users;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Data;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetCheckOutViewModel : ItemsListViewModelBase<AssetInfoViewModel, AssetCheckOutView>
    {
        private ListCollectionView userAssetsView;
        private IUserMemberViewModel user;
        private int? selectedAssetTypeId;
        /// <summary>
        /// Ids of assets picked for checkout; because it is a set, adding the same asset twice
        /// keeps a single entry.
        /// </summary>
        private HashSet<int> addedAssets = new HashSet<int>();

        [ImportingConstructor]
        public AssetCheckOutViewModel(AssetCheckOutView view)
            : base(view)
        {
            this.IsSelectingContained = false;
        }

        [Import]
        public IViewModelLocatorList<AssetTypeViewModel> AssetTypeLocator
        {
            get;
            protected set;
        }

        public IUserMemberViewModel User
        {
            get { return user; }
            set { SetProperty(ref user, value); }
        }

        public System.ComponentModel.ICollectionView UserAssetsView
        {
            get
            {
                if (userAssetsView == null)
                {
                    // Created on first read over the same Items collection, which must implement
                    // IList for the cast; both views show the same objects.
                    userAssetsView = new ListCollectionView((System.Collections.IList)Items);
                    userAssetsView.Filter = OnAddedAssetsFilter;
                }
                return userAssetsView;
            }
        }

        public IList<AssetTypeViewModel> AssetTypes
        {
            get { return AssetTypeLocator.ListSource; }
        }

        public HashSet<int> AddedAssets
        {
            get { return addedAssets; }
        }

        public int? SelectedAssetTypeId
        {
            get { return selectedAssetTypeId; }
            set
            {
                // Followed by DispatcherRefresh because the type id only takes effect when
                // OnFilter runs again.
                SetProperty(ref selectedAssetTypeId, value);
                DispatcherRefresh();
            }
        }

        protected override bool OnCanAddCommand(object parameter)
        {
            var asset = parameter as AssetInfoViewModel;

            // Rejects null parameters and assets already picked, so the add command is disabled
            // for an asset already in the set.
            if (asset == null || AddedAssets.Contains(asset.AssetId))
                return false;

            return true;
        }

        protected override void OnAddCommand(object parameter)
        {
            var asset = parameter as AssetInfoViewModel;
            if (asset != null)
            {
                AddedAssets.Add(asset.AssetId);
                Refresh();
                ResetCommands();
            }
        }

        /// <summary>
        /// Always enabled; removing an id that is not in the set leaves the set unchanged.
        /// </summary>
        protected override bool OnCanRemoveCommand(object parameter)
        {
            return true;
        }

        protected override void OnRemoveCommand(object parameter)
        {
            var asset = parameter as AssetInfoViewModel;
            if(asset != null)
            {
                AddedAssets.Remove(asset.AssetId);
                Refresh();
                ResetCommands();
            }
        }

        protected override bool OnFilter(object obj)
        {
            var asset = obj as AssetInfoViewModel;
            if (asset != null)
            {
                // Compares an int with an int?, so while no type is selected (null) no asset
                // matches and the list is empty. With type 3 selected, an enabled, unused,
                // unpicked asset of type 3 passes.
                if (asset.AssetTypeId != SelectedAssetTypeId)
                    return false;
                if (AddedAssets.Contains(asset.AssetId))
                    return false;
                if (!asset.IsEnabled)
                    return false;
                if (asset.UsedById.HasValue)
                    return false;

                return true;
            }
            return false;                
        }

        private bool OnAddedAssetsFilter(object obj)
        {
            var asset = obj as AssetInfoViewModel;
            if (asset != null)
            {
                if (!asset.IsEnabled)
                    return false;
                if (asset.UsedById.HasValue)
                    return false;
                // Unlike OnFilter, this ignores the selected type, so picked assets of every type
                // stay listed after the type changes.
                if (!AddedAssets.Contains(asset.AssetId))
                    return false;

                return true;
            }
            return false;
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            if(UserAssetsView != null)
                UserAssetsView.Refresh();
        }
    }

    /// <summary>
    /// Flat record of one asset. A set UsedById means the asset is in use, which hides it from both
    /// views.
    /// </summary>
    public class AssetInfoViewModel
    {
        public int AssetId
        {
            get;set;
        }

        public int AssetTypeId
        {
            get;set;
        }

        public string AssetTypeName
        {
            get;set;
        }

        public int Number
        {
            get;set;
        }

        public int? UsedById
        {
            get;set;
        }

        public string Tag
        {
            get;set;
        }

        public bool IsEnabled
        {
            get; set;
        }
    }
}
