/*
 * Holds one editable restriction of a security profile, a required parameter of up to 255
 * characters plus a restriction type, and offers the restriction types a user may pick.
 */
using CoreLib;
using SharedLib.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Manager.ViewModels
{
	public class SecurityProfileRestrictionViewModel : ValidateViewModelBase<SharedLib.Views.IView>
	{
		/// <summary>
		/// Backing field for Parameter.
		/// </summary>
		private string name;
		private RestrictionType type;

		public SecurityProfileRestrictionViewModel() : base(null)
		{

		}

		public int Id { get; set; }

		[Required]
		[StringLength(255)]
		public string Parameter
		{
			get => name;
			// Parameter goes through the validating setter, while Type only raises change
			// notification.
			set => SetPropertyAndValidate(ref name, value);
		}

		public RestrictionType Type
		{
			get => type;
			set => SetProperty(ref type, value);
		}

		/// <summary>
		/// Rebuilt on every read, this keeps only RestrictionType values that carry
		/// CanUserAssignAttribute with Assignable true, and maps each value to its description
		/// text.
		/// </summary>
		public Dictionary<System.Enum, string> ItemTypes => System.Enum.GetValues(typeof(RestrictionType)).OfType<System.Enum>().Where(x => CoreLib.EnumeratorExtension.HasCustomAttribute<Welvinex.CanUserAssignAttribute>(x) && CoreLib.EnumeratorExtension.GetAttributeOfType<Welvinex.CanUserAssignAttribute>(x).Assignable).ToDictionary(x => x, x => CoreLib.EnumeratorExtension.GetEnumDescription(x));
	}
}
