/*
 * List of provider presets with validation of new items, modification tracking and item change
 * tracking turned on. Adding creates an item through OnCreateNew, adds it and validates it. It
 * updates the order only when IsUpdatingItemOrder is set, and the constructor does not set it.
 */
using SharedLib.ViewModels;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    public class PaymentProviderPresetsViewModel : ItemsListViewModelBase<PaymentProviderPresetViewModel, NullView>
    {
        [ImportingConstructor]
        public PaymentProviderPresetsViewModel()
        {
            this.IsValidatingNewItems = true;
            this.IsTrackingModifications = true;
            this.IsItemsPropertyChangeTracking = true;
        }

        protected override void OnAddCommand(object parameter)
        {
            var editItem = OnCreateNew();
            this.Add(editItem);
            if (this.IsValidatingNewItems)
                (editItem as IValidateViewModelBase)?.Validate();
            if (this.IsUpdatingItemOrder)
                base.UpdateOrderIfReqired(editItem);
        }
    }
}
