/*
 * Ordered list of product tax entries, with IsUpdatingItemOrder set on the base list.
 */
using System.ComponentModel.Composition;
using Welvinex;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	[Export]
	public class ProductTaxesViewModel : ItemsListViewModelBase<ProductTaxViewModel, NullView>
	{
		public ProductTaxesViewModel()
		{
			IsUpdatingItemOrder = true;
		}
	}
}
