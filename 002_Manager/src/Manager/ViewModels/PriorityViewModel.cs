/*
 * Ordered list of products by UseOrder, shared as one instance per container and bound to the
 * priority view.
 */
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using Welvinex;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class PriorityViewModel : ItemsListViewModelBase<ProductPriorityModel, PriorityView>
	{
		[ImportingConstructor]
		public PriorityViewModel(PriorityView view) : base(view)
		{
			IsUpdatingItemOrder = true;
			IsTrackingModifications = true;
		}
	}

	/// <summary>
	/// One row of the priority list, holding a product's id and name and its position in UseOrder,
	/// which is the member required by IUseOrder.
	/// </summary>
	public class ProductPriorityModel : PropertyChangedBase, IUseOrder
	{
		private int useOrder;
		private int productId;
		private string productName;

		public int UseOrder { get => useOrder; set => SetProperty(ref useOrder, value); }
		public int ProductId { get => productId; set => SetProperty(ref productId, value); }
		public string ProductName { get => productName; set => SetProperty(ref productName, value); }
	}
}
