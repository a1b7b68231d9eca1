/*
 * Tree check item for one security policy type, holding the stored record Id that is used when
 * saving.
 */
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	public class SecurityProfilePolicyViewModel : TreeItemViewModel
	{
		public SecurityProfilePolicyViewModel(string name) : base(name) { }

		public int Id { get; set; }
		public CoreLib.SecurityPolicyType Type { get; set; }
	}
}
