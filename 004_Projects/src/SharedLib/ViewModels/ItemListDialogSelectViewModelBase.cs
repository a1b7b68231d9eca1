using System.Collections;
using System.Collections.Generic;
using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model of a modal dialog that edits a list of items of any type; its items can be any list, typed or not.
    /// </summary>
    /// <typeparam name="TView">Type of the dialog view.</typeparam>
    public abstract class ItemListDialogSelectViewModelBase<TView> : DialogSelectOfTypeViewModelBase<object, TView> where TView : IClosableView
    {
        protected ItemListDialogSelectViewModelBase(TView view) : base(view)
        {
        }

        /// <summary>
        /// Gets or sets the items; a list that is not a list of objects is used through a view of it.
        /// </summary>
        [IgnorePropertyModification]
        public new IList Items
        {
            get => (IList)base.Items;
            set => base.Items = value == null ? null : value as IList<object> ?? new ObjectList(value);
        }
    }
}
