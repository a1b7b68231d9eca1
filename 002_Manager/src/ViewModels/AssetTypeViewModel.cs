/*
 * Wraps an asset type entity as an id and name for lists. Conversion runs only from the entity,
 * and ToSource throws NotSupportedException.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetTypeViewModel : ValidateViewModelBase<NullView>, ISourceConverter<AssetType>
    {
        private string name;

        /// <summary>
        /// The parameterless constructor lets the composition container create an empty instance.
        /// The other constructor loads from an entity and throws on null.
        /// </summary>
        [ImportingConstructor]
        public AssetTypeViewModel()
        {
        }

        public AssetTypeViewModel(AssetType entity)
        {
            this.FromSource(entity);
        }

        public int Id
        {
            get;
            protected set; 
        }

        public string Name
        {
            get { return name; } 
            set { SetProperty(ref name, value); }
        }

        public AssetType ToSource()
        {
            throw new NotSupportedException();
        }

        public void FromSource(AssetType source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            Name = source.Name;
        }
    }
}
