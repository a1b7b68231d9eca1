/*
 * Holds one user agreement for editing, with Name and Agreement required. IsRejectable and
 * IgnoreState are shown to the view as a single SelectedOption, whose numbers match the keys of
 * the localized Options list. FromSource and ToSource copy the seven stored fields between two
 * instances of this same type, which lets a list edit a copy and write it back.
 */
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class UserAgreementViewModel : TrackModificationsViewModel<NullView>, IDisplayOrder, ISourceConverter<UserAgreementViewModel>
	{
		[Import]
		public LocalizationService LocalizationService { get; set; }

		/// <summary>
		/// Copies every stored field from source; the base view is null.
		/// </summary>
		public UserAgreementViewModel(UserAgreementViewModel source) : base(null)
		{
			FromSource(source);
		}
		internal UserAgreementViewModel() : base(null) { }

		int id;

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				SetProperty(ref id, value);
			}
		}


		string name;

		[Required]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				SetPropertyAndValidate(ref name, value);
			}
		}

		string agreement;

		[Required]
		public string Agreement
		{
			get
			{
				return agreement;
			}
			set
			{
				SetPropertyAndValidate(ref agreement, value);
			}
		}

		bool isEnabled;

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				SetProperty(ref isEnabled, value);
			}
		}

		bool ignoreState;

		public bool IgnoreState
		{
			get
			{
				return ignoreState;
			}
			set
			{
				SetProperty(ref ignoreState, value);
			}
		}

		bool isRejectable;

		public bool IsRejectable
		{
			get
			{
				return isRejectable;
			}
			set
			{
				SetProperty(ref isRejectable, value);
			}
		}

		int displayOrder;

		public int DisplayOrder
		{
			get
			{
				return displayOrder;
			}
			set
			{
				SetProperty(ref displayOrder, value);
			}
		}

		/// <summary>
		/// IgnoreState takes priority over IsRejectable: both true reads as 3 (always show),
		/// IsRejectable alone as 1 (optional), and neither as 2 (mandatory).
		/// </summary>
		public int SelectedOption
		{
			get
			{
				if (IgnoreState)
					return 3;

				if (IsRejectable)
					return 1;

				return 2;
			}
			set
			{
				// Each case sets both flags, so picking 3 also clears IsRejectable; values other
				// than 1 to 3 change nothing.
				switch (value)
				{
					case 1:
						IsRejectable = true;
						IgnoreState = false;
						break;
					case 2:
						IsRejectable = false;
						IgnoreState = false;
						break;
					case 3:
						IsRejectable = false;
						IgnoreState = true;
						break;
				}
			}
		}

		Dictionary<int, string> options;

		public Dictionary<int, string> Options
		{
			get
			{
				// Built once, on first read, so LocalizationService must already be imported; the
				// labels stay in the language that was current at that moment.
				if (options == null)
				{
					options = new Dictionary<int, string>()
					{
						{ 1, LocalizationService.Loc("OPTIONAL") },
						{ 2, LocalizationService.Loc("MANDATORY") },
						{ 3, LocalizationService.Loc("ALWAYS_SHOW") },
					};
				}

				return options;
			}
		}

		#region ISourceConverter<UserAgreementViewModel>

		public void FromSource(UserAgreementViewModel source)
		{
			this.Id = source.Id;
			this.Name = source.Name;
			this.Agreement = source.Agreement;
			this.IsEnabled = source.IsEnabled;
			this.IgnoreState = source.IgnoreState;
			this.IsRejectable = source.IsRejectable;
			this.DisplayOrder = source.DisplayOrder;
		}

		/// <summary>
		/// The copy is made with the internal constructor rather than through composition, so its
		/// imports are not filled.
		/// </summary>
		public UserAgreementViewModel ToSource()
		{
			var result = new UserAgreementViewModel();

			result.Id = this.Id;
			result.Name = this.Name;
			result.Agreement = this.Agreement;
			result.IsEnabled = this.IsEnabled;
			result.IgnoreState = this.IgnoreState;
			result.IsRejectable = this.IsRejectable;
			result.DisplayOrder = this.DisplayOrder;

			return result;
		}

		#endregion

	}
}
