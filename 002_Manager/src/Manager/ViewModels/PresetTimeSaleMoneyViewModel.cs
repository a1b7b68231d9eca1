/*
 * Holds one preset money value with its order. FromSource and the entity constructor copy an
 * entity in, and ToSource builds a new entity from it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Welvinex;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	public class PresetTimeSaleMoneyViewModel : ValidateViewModelBase<NullView>, IDisplayOrder, ISourceConverter<PresetTimeSaleMoney>
	{
		private int displayOrder;
		private int id;
		private decimal value;

		public PresetTimeSaleMoneyViewModel() { }
		/// <summary>
		/// Passing null throws ArgumentNullException through FromSource.
		/// </summary>
		public PresetTimeSaleMoneyViewModel(PresetTimeSaleMoney entity)
		{
			FromSource(entity);
		}

		public int Id
		{
			get => id;
			set => SetProperty(ref id, value);
		}
		public int DisplayOrder
		{
			get => displayOrder;
			set => SetProperty(ref displayOrder, value);
		}
		/// <summary>
		/// Only Value is set through SetPropertyAndValidate; Id and DisplayOrder use plain
		/// SetProperty.
		/// </summary>
		public decimal Value
		{
			get => value;
			set => SetPropertyAndValidate(ref this.value, value);
		}

		public PresetTimeSaleMoney ToSource() => new PresetTimeSaleMoney()
		{
			Id = Id,
			Value = Value,
			DisplayOrder = DisplayOrder,
		};
		public void FromSource(PresetTimeSaleMoney source)
		{
			if (source is null)
				throw new ArgumentNullException(nameof(source));

			Id = source.Id;
			Value = source.Value;
			DisplayOrder = source.DisplayOrder;
		}
	}
}
