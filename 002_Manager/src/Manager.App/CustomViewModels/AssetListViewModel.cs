/*
 * A numbered list of assets whose new rows get the next free number, plus a ScanCommand slot that
 * the asset type edit dialog fills in.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetListViewModel : ItemsListViewModelBaseOfType<AssetViewModel, NullView>
    {
        [ImportingConstructor]
        public AssetListViewModel()
        {
        }

        public IExecutionChangedAwareCommand ScanCommand { get; set; }

        protected override AssetViewModel OnCreateNew()
        {
            // Takes the highest existing number plus one: numbers 1, 2 and 5 give 6, and an empty
            // list gives 0 + 1 = 1.
            var nextNumber = Items.Select(x => x.Number).DefaultIfEmpty(0).Max() + 1;
            return new AssetViewModel { Number = nextNumber, IsEnabled = true };
        }        
    }
}
