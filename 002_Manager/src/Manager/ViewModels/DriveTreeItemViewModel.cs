/*
 * Tree item for one drive letter that carries a bit flag and starts with a given checked state.
 */
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	public class DriveTreeItemViewModel : TreeItemViewModel
	{
		public DriveTreeItemViewModel(string name, int flag, bool isChecked) : base(name)
		{
			Flag = flag;
			IsChecked = isChecked;
		}

		public int Flag { get; protected set; }
	}
}
