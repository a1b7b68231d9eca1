/*
 * Wraps an asset type entity as a list entry with change tracking. It holds the type's id, name
 * and its assets as AssetViewModel items. FromSource loads an entity, and ToSource builds a new
 * entity from the current values. AssetTypesViewModel keeps these as its items and converts them
 * to and from entities around each edit dialog.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

// ReSharper disable once CheckNamespace
namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetTypeEditProxyViewModel : ItemsListViewModelBaseOfType<AssetViewModel, NullView>, ISourceConverter<AssetType>
    {
        string name;
        int id;

        [ImportingConstructor]
        public AssetTypeEditProxyViewModel()
        {
            IsTrackingModifications = true;
        }

        public AssetTypeEditProxyViewModel(AssetType entity)
        {
            IsTrackingModifications = true;
            FromSource(entity);
        }

        public int Id { get { return id; } set { SetProperty(ref id, value); } }

        public string Name { get { return name; } set { SetProperty(ref name, value); } }

        public void FromSource(AssetType source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            // Clearing Name first makes the next assignment a real change, even when the incoming
            // name equals the current one.
            Name = null;
            Id = source.Id;
            Name = source.Name;
            // Each asset of the entity is wrapped in a new AssetViewModel and loaded as a list
            // item.
            InitFrom(source.Assets.Select(asset=>new AssetViewModel(asset)));
        }

        public AssetType ToSource()
        {
            var result = new AssetType { Name = Name };
            result.Id = Id;

            // Every call creates fresh Asset entities from the current items and adds them to the
            // new entity's Assets collection.
            result.Assets.UnionWith(Items.Select(x => x.ToSource()));
            return result;
        }
    }
}
