/*
 * Holds whether one product is hidden for one host group. FromSource and ToSource copy Id,
 * HostGroupId, ProductId and IsHidden to and from the entity.
 */
using System;
using Welvinex.DAL.Entities;
using SharedLib;

namespace Manager.ViewModels
{
	public class ProductHostHiddenViewModel : PropertyChangedBase, ISourceConverter<ProductHostHidden>
	{
		private string hostGroupName;
		private int hostGroupId;
		private int id;
		private int productId;
		private bool isHidden;

		public ProductHostHiddenViewModel()
		{
		}
		/// <summary>
		/// A null source throws ArgumentNullException through FromSource.
		/// </summary>
		public ProductHostHiddenViewModel(ProductHostHidden source)
		{
			FromSource(source);
		}

		public int Id { get => id; set => SetProperty(ref id, value); }
		public int HostGroupId { get => hostGroupId; set => SetProperty(ref hostGroupId, value); }
		public int ProductId { get => productId; set => SetProperty(ref productId, value); }
		public bool IsHidden { get => isHidden; set => SetProperty(ref isHidden, value); }
		/// <summary>
		/// Not copied by FromSource or ToSource, so it must be filled in separately and is dropped
		/// when converting back.
		/// </summary>
		public string HostGroupName { get => hostGroupName; set => SetProperty(ref hostGroupName, value); }

		public ProductHostHidden ToSource() => new ProductHostHidden
		{
			Id = Id,
			HostGroupId = HostGroupId,
			ProductId = ProductId,
			IsHidden = IsHidden
		};
		public void FromSource(ProductHostHidden source)
		{
			if (source is null)
				throw new System.ArgumentNullException(nameof(source));

			Id = source.Id;
			ProductId = source.ProductId;
			HostGroupId = source.HostGroupId;
			IsHidden = source.IsHidden;
		}
	}
}
