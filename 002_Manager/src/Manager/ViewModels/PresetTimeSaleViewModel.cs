/*
 * Holds one preset whole-number time value with its order. FromSource and the entity constructor
 * copy an entity in, and ToSource builds a new one.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Welvinex;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	public class PresetTimeSaleViewModel : ValidateViewModelBase<NullView>, IDisplayOrder, ISourceConverter<PresetTimeSale>
	{
		private int displayOrder;
		private int id;
		private int value;

		public PresetTimeSaleViewModel() { }
		/// <summary>
		/// A null entity throws ArgumentNullException through FromSource.
		/// </summary>
		public PresetTimeSaleViewModel(PresetTimeSale entity)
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
		/// Only Value passes through SetPropertyAndValidate; the other properties use plain
		/// SetProperty.
		/// </summary>
		public int Value
		{
			get => value;
			set => SetPropertyAndValidate(ref this.value, value);
		}

		public PresetTimeSale ToSource() => new PresetTimeSale()
		{
			Id = Id,
			Value = Value,
			DisplayOrder = DisplayOrder,
		};
		public void FromSource(PresetTimeSale source)
		{
			if (source is null)
				throw new ArgumentNullException(nameof(source));

			Id = source.Id;
			Value = source.Value;
			DisplayOrder = source.DisplayOrder;
		}
	}
}
