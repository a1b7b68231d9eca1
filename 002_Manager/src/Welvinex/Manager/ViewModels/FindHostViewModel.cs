/*
 * Dialog view model for picking a host from a list. The constructor puts the find view into the
 * dialog and sets its minimum width. The accept command is enabled only when the selected host
 * still has room for another user.
 */
using System.ComponentModel.Composition;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using Manager.Views;
using Manager.Services;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FindHostViewModel : DialogSelectOfTypeViewModelBase<IManagerHostViewModel, BaseDialog>
    {
        [ImportingConstructor]
        public FindHostViewModel(IViewModelLocatorList<IManagerHostViewModel> locator, FindHostView view, BaseDialog dialog)
            : base(dialog)
        {
            dialog.Content = view;
            dialog.MinWidth = 300;
            base.IsSelectingContained = false;
        }

        [Import]
        public HostSearchProvider SearchProvider { get; set; }

        protected override bool OnCanAcceptCommand(object parameter)
        {
            if (SelectedItem != null)
            {
                // Accept needs MaximumUsers strictly greater than UsersCount: 4 and 3 allow it, 4
                // and 4 do not, and a missing value counts as 0.
                return (SelectedItem?.MaximumUsers ?? 0) > (SelectedItem?.UsersCount ?? 0);
            }

            return false;
        }
    }
}
