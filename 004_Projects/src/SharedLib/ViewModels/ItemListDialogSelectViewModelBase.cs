using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model of a modal dialog that edits a list of items of any type.
    /// </summary>
    /// <typeparam name="TView">Type of the dialog view.</typeparam>
    public abstract class ItemListDialogSelectViewModelBase<TView> : DialogSelectOfTypeViewModelBase<object, TView> where TView : IClosableView
    {
        protected ItemListDialogSelectViewModelBase(TView view) : base(view)
        {
        }
    }
}
