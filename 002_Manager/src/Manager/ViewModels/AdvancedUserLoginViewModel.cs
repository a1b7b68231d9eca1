using System.ComponentModel.Composition;
using Manager.Views;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// The slots of a host, each logging a user or a guest in.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AdvancedUserLoginViewModel : ItemsListViewModelBaseOfType<SlotViewModel, AdvancedUserLoginView>
    {
        private IHostViewModel host;

        [ImportingConstructor]
        public AdvancedUserLoginViewModel(AdvancedUserLoginView view) : base(view)
        {
        }

        public IHostViewModel Host { get => host; set => SetProperty(ref host, value); }
    }
}
