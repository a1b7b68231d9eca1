/*
 * Holds whether one product is disallowed for one user group. FromSource and ToSource copy Id,
 * UserGroupId, IsDisallowed and ProductId to and from the entity.
 */
using System;
using Welvinex.DAL.Entities;
using SharedLib;

namespace Manager.ViewModels
{
	[System.ComponentModel.Composition.Export]
	public class ProductUserDisallowedViewModel : PropertyChangedBase, ISourceConverter<ProductUserDisallowed>
	{
		private int id;
		private int productId;
		private int userGroupId;
		private bool isDisallowed;
		private string userGroupName;

		public ProductUserDisallowedViewModel()
		{
		}
		/// <summary>
		/// A null source throws ArgumentNullException through FromSource.
		/// </summary>
		public ProductUserDisallowedViewModel(ProductUserDisallowed source)
		{
			FromSource(source);
		}

		public int Id { get => id; set => SetProperty(ref id, value); }
		public int UserGroupId { get => userGroupId; set => SetProperty(ref userGroupId, value); }
		public int ProductId { get => productId; set => SetProperty(ref productId, value); }
		/// <summary>
		/// Not copied by FromSource or ToSource, so it has to be set on its own and does not reach
		/// the entity.
		/// </summary>
		public string UserGroupName { get => userGroupName; set => SetProperty(ref userGroupName, value); }

		public bool IsDisallowed { get => isDisallowed; set => SetProperty(ref isDisallowed, value); }

		public void FromSource(ProductUserDisallowed source)
		{
			if (source is null)
				throw new ArgumentNullException(nameof(source));

			this.Id = source.Id;
			this.UserGroupId = source.UserGroupId;
			this.IsDisallowed = source.IsDisallowed;
			this.ProductId = source.ProductId;
		}
		/// <summary>
		/// Builds a new entity each call, so edits made to an earlier result are not reflected back
		/// here.
		/// </summary>
		public ProductUserDisallowed ToSource() => new ProductUserDisallowed
		{
			Id = Id,
			UserGroupId = UserGroupId,
			IsDisallowed = IsDisallowed,
			ProductId = ProductId,
		};
	}
}
