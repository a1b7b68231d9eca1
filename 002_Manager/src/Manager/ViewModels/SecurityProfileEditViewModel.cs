/*
 * Edits a security profile in a dialog by mirroring it into check-box trees and a restriction
 * list. The constructor builds a policy tree grouped by category and 26 drive-letter items.
 * FromSource loads an entity into these structures, and ToSource builds a fresh entity from their
 * checked states. FromSource relies on the trees the constructor made, so it must come after
 * construction. Restrictions are items of the base list, and the whole model is valid only while
 * every restriction is valid too.
 */
using CoreLib;
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class SecurityProfileEditViewModel : ItemListDialogSelectViewModelBase<SharedLib.Views.IClosableView>, ISourceConverter<SecurityProfile>
	{
		private int id;
		private string name;
		private int disabledDrives;


		[ImportingConstructor]
		public SecurityProfileEditViewModel(BaseDialog view) : base(view)
		{
			IsTrackingModifications = true;

			view.Content = ImportComposer.Container.GetExportedValue<SecurityProfileEditView>();
			view.SizeToContent = System.Windows.SizeToContent.Manual;
			view.Width = 800;
			view.Height = 600;

			Policies = new List<TreeItemViewModel>();
			var policiesMap = CoreLib.Tools.Policies.GetPolicyDictionary();

			// For each distinct policy instance, collect every dictionary key whose policy has the
			// same runtime type, group the instances by category, and give each category node one
			// check item per key, labelled with that key's description.
			policiesMap.Values.Select(pl => pl).Distinct().ToDictionary(pl => pl, pl => policiesMap.Where(p => p.Value.GetType() == pl.GetType()).Select(p => p.Key).ToList()).GroupBy(pCat => pCat.Key.Category)
				.Select(pGroup =>
				{
					var catItem = new TreeItemViewModel(pGroup.Key);
					foreach (var item in pGroup.SelectMany(pItem => pItem.Value.Select(pType => new SecurityProfilePolicyViewModel(policiesMap[pType].Description) { Type = pType })))
					{
						catItem.Children.Add(item);
					}

					return catItem;
				}).ToList()
				.ForEach(x => Policies.Add(x));

			Policies.ToList().ForEach(x => x.Initialize());

			DriveLetters = new List<DriveTreeItemViewModel>();
			// Each letter gets the next power of two: A is 1, B is 2, C is 4, and so on up to Z at
			// 2^25. Each drive therefore owns one bit of the DisabledDrives mask.
			int driveFlag = 1;
			for (int index = 65; index <= 90; index++)
			{
				string drive = char.ConvertFromUtf32(index);

				DriveLetters.Add(new DriveTreeItemViewModel(drive + ":", driveFlag, false));
				driveFlag *= 2;
			}
		}

		[Import]
		public Services.IEntityDependencyLocator EntityLocator { get; protected set; }

		[Import]
		public Services.LocalizationService LocalizationService { get; protected set; }

		public int Id
		{
			get => id;
			set => SetProperty(ref id, value);
		}

		[Required]
		[StringLength(45)]
		public string Name
		{
			get => name;
			set => SetPropertyAndValidate(ref name, value);
		}

		public int DisabledDrives
		{
			get => disabledDrives;
			set => SetProperty(ref disabledDrives, value);
		}

		public IList<SharedLib.ViewModels.TreeItemViewModel> Policies { get; protected set; }
		public IList<DriveTreeItemViewModel> DriveLetters { get; protected set; }

		[Import]
		private SecurityProfilesViewModel Parent { get; set; }

		[IgnorePropertyModification]
		public SecurityProfile Entity { get; protected set; }

		protected override bool OnCanAddCommand(object parameter)
		{
			return true;
		}

		protected override void OnAddCommand(object parameter)
		{
			// A new restriction always starts as a web service access restriction and is validated
			// as soon as it is added.
			var newRestriction = new SecurityProfileRestrictionViewModel() { Type = RestrictionType.WebServiceAccessRestriction };

			Add(newRestriction);
			newRestriction.Validate();
		}

		public override bool IsValid
		{
			// Any single invalid restriction item makes the whole profile invalid, even when the
			// profile's own fields pass.
			get => base.IsValid && ItemsOfType<SecurityProfileRestrictionViewModel>().Where(x => x.IsValid == false).Count() == 0;
		}

		protected override void AfterValidatePropery(string propertyName, object value)
		{
			if (propertyName == nameof(Name))
			{
				// The name check is case-insensitive against the parent's items and skips the item
				// whose Entity matches this one's, so a profile being edited does not clash with
				// itself.
				if (string.IsNullOrWhiteSpace(name) == false &&
					Parent.Items.Where(x => string.Compare(x.Name, name, true) == 0 && x.Entity != Entity).Any())
				{
					AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
				}

				// A name with trailing whitespace, such as "Admins ", gets its own error; a blank
				// name is left to the Required rule.
				if (string.IsNullOrWhiteSpace(value as string) == false &&
					Regex.IsMatch(value.ToString(), @"\s+$"))
				{
					AddError(propertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));
				}
			}
		}

		public SecurityProfile ToSource()
		{
			var securityProfile = new SecurityProfile()
			{
				Id = Id,
				Name = Name,
				DisabledDrives = DisabledDrives,
			};

			var checkedPolicies = new List<SecurityProfilePolicy>();
			// Only checked leaves become policy records, and each keeps the Id that FromSource
			// loaded, or 0 if none was loaded.
			Policies.Cast<TreeItemViewModel>().ToList().ForEach(x => x.Children.Cast<SecurityProfilePolicyViewModel>()
				.Where(p => p.IsChecked.GetValueOrDefault()).ToList().ForEach(y => checkedPolicies.Add(new SecurityProfilePolicy()
				{
					Id = y.Id,
					Type = y.Type,
					SecurityProfileId = Id
				})));

			securityProfile.Policies.UnionWith(checkedPolicies);
			securityProfile.Restrictions.UnionWith(ItemsOfType<SecurityProfileRestrictionViewModel>().Select(x => new SecurityProfileRestriction()
			{
				Id = x.Id,
				Type = x.Type,
				Parameter = x.Parameter,
				SecurityProfileId = Id,
			}));

			// The flags are distinct bits, so XOR acts as OR here: checking A and C gives 1 ^ 4 =
			// 5.
			int disabledDrives = 0;
			foreach (int flag in DriveLetters.Where(drive => drive.IsChecked.GetValueOrDefault()).Select(flag => flag.Flag))
			{
				disabledDrives ^= flag;
			}

			// This overwrites the value copied above, so the drive check boxes, not the
			// DisabledDrives property, decide the saved mask.
			securityProfile.DisabledDrives = disabledDrives;

			return securityProfile;
		}

		public void FromSource(SecurityProfile source)
		{
			// A null source throws before any state is touched.
			Entity = source ?? throw new ArgumentNullException(nameof(source));

			Name = source.Name;
			Id = source.Id;
			DisabledDrives = source.DisabledDrives;
			// A drive is checked when its bit is set in the mask; a mask of 5 checks A and C.
			DriveLetters.ToList().ForEach(x => x.IsChecked = (x.Flag & DisabledDrives) == x.Flag);

			// ToDictionary throws if two stored policies share the same Type.
			var checkedPolicies = source.Policies.ToDictionary(x => x.Type, y => y.Id);

			// Matching items are checked and take the stored Id; items with no match keep whatever
			// state they had.
			Policies.ToList().ForEach(x => x.Children.Cast<SecurityProfilePolicyViewModel>().ToList().ForEach(y =>
			{
				if (checkedPolicies.ContainsKey(y.Type))
				{
					y.IsChecked = true;
					y.Id = checkedPolicies[y.Type];
				}
			}));

			Add(source.Restrictions.Select(x => new SecurityProfileRestrictionViewModel()
			{
				Id = x.Id,
				Parameter = x.Parameter,
				Type = x.Type
			}));
		}
	}
}
