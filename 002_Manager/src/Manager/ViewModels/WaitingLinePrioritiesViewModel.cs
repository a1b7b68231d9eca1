/*
 * Exposes waiting-line priority items as an exported MEF list, turning on the inherited
 * modification tracking and item-order updating during construction.
 */
using SharedLib.ViewModels;
using SharedLib.Views;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    public class WaitingLinePrioritiesViewModel : ItemsListViewModelBase<WaitingLinePriorityViewModel, NullView>
    {
        /// <summary>
        /// The constructor takes no arguments, so MEF builds it without supplying any imports.
        /// </summary>
        [ImportingConstructor]
        public WaitingLinePrioritiesViewModel()
        {
            IsTrackingModifications = true;
            IsUpdatingItemOrder = true;
        }
    }
}
