/*
 * Plain pair of a value string and a name string, with no behavior of its own.
 */
namespace Manager.ViewModels
{
	public class ProviderDropDownOption
	{
		public string Value { get; set; }
		public string Name { get; set; }
	}
}
