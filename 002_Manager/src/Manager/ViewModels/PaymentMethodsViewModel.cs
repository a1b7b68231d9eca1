/*
 * Presents payment method view models, drawn from a shared locator collection, as a filtered and
 * sorted list for selection. Two id sets shape it. Disallowed ids are hidden by the filter while
 * HideDisallowedMethods is true, and SetCurrent refuses them. Disabled ids stay listed but are
 * rejected by the accept command. The boolean flags narrow the list further, and a change to any
 * of them schedules a deferred refresh. The item source, sort order and live shaping are set up
 * only in OnImportsSatisfied, after the locator has been imported.
 */
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentMethodsViewModel : ItemsListViewModelBase<PaymentMethodViewModel, PaymentMethodsView>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Id of the no-refund entry; the filter hides it unless ShowNoRefundMethod is set.
        /// </summary>
        const int NO_REFUND_ID = -999;

        /// <summary>
        /// These fields stay null until first use; go through the DisallowedMethods and
        /// DisabledMethods properties, which create the sets on demand.
        /// </summary>
        private HashSet<int> disallowedMethods;
        private HashSet<int> disabledMethods;

        [Import]
        private IViewModelLocator<PaymentMethodViewModel> PaymentMethodViewModelLocator { get; set; }

        [IgnorePropertyModification]
        public bool HideDisallowedMethods
        {
            get { return hideDisallowedMethods; }
            set { SetProperty(ref hideDisallowedMethods, value); }
        }
        /// <summary>
        /// Starts true, so disallowed ids are hidden from the list until a caller turns this off.
        /// </summary>
        private bool hideDisallowedMethods = true;

        /// <summary>
        /// Returns the live set, so adding to it directly bypasses the ResetCommands call that
        /// DisableMethod makes.
        /// </summary>
        [IgnorePropertyModification]
        public HashSet<int> DisabledMethods
        {
            get
            {
                if (disabledMethods == null)
                {
                    disabledMethods = new HashSet<int>();
                }
                return disabledMethods;
            }
        }

        [IgnorePropertyModification]
        private HashSet<int> DisallowedMethods
        {
            get
            {
                if (disallowedMethods == null)
                {
                    disallowedMethods = new HashSet<int>();
                }
                return disallowedMethods;
            }
        }

        [IgnorePropertyModification]
        public bool DisableSelection
        {
            get { return disableSelection; }
            set { SetProperty(ref disableSelection, value); }
        }
        private bool disableSelection;

        [IgnorePropertyModification]
        public bool ShowCustomMethod
        {
            get { return showCustomMethod; }
            set { SetProperty(ref showCustomMethod, value); }
        }
        private bool showCustomMethod;

        [IgnorePropertyModification]
        public bool ShowNoRefundMethod
        {
            get { return showNoRefundMethod; }
            set { SetProperty(ref showNoRefundMethod, value); }
        }
        private bool showNoRefundMethod;

        [IgnorePropertyModification]
        public bool IsCashOnly
        {
            get { return isCashOnly; }
            set { SetProperty(ref isCashOnly, value); }
        }
        private bool isCashOnly;

        [ImportingConstructor]
        public PaymentMethodsViewModel(PaymentMethodsView view)
            : base(view)
        { }

        private bool IsPaymentMethodAllowed(int paymentMethodId)
        {
            return !DisallowedMethods.Contains(paymentMethodId);
        }

        private bool IsPaymentMethodDissallowed(int paymentMethodId)
        {
            return DisallowedMethods.Contains(paymentMethodId);
        }

        /// <summary>
        /// Returns true only when the id is newly added; a duplicate returns false and skips the
        /// refresh. The refresh re-runs OnFilter, so the id drops out of the list while
        /// HideDisallowedMethods is true.
        /// </summary>
        public bool DisallowMethod(int paymentMethodId)
        {
            if (DisallowedMethods.Add(paymentMethodId))
            {
                Refresh();
                return true;
            }
            return false;
        }

        public bool DisallowMethod(PaymentMethodType paymentMethodType)
        {
            return DisallowMethod((int)paymentMethodType);
        }

        public bool AllowMethod(int paymentMethod)
        {
            if (DisallowedMethods.Remove(paymentMethod))
            {
                Refresh();
                return true;
            }
            return false;
        }

        public bool EnableMethod(PaymentMethodType method)
        {
            return EnableMethod((int)method);
        }

        /// <summary>
        /// Disabling affects only the accept command, not visibility, so this calls ResetCommands
        /// rather than Refresh; an id that was not disabled returns false.
        /// </summary>
        public bool EnableMethod(int methodId)
        {
            if (DisabledMethods.Remove(methodId))
            {
                ResetCommands();
                return true;
            }
            return false;
        }

        public bool DisableMethod(PaymentMethodType method)
        {
            return DisableMethod((int)method);
        }

        public bool DisableMethod(int methodId)
        {
            if (DisabledMethods.Add(methodId))
            {
                ResetCommands();
                return true;
            }
            return false;
        }

        public bool SetCurrent(PaymentMethodType method)
        {
            return SetCurrent((int)method);
        }

        /// <summary>
        /// A disallowed id returns false even when its item is in Items; otherwise the item with
        /// the matching id becomes SelectedItem. Disabled ids are not checked here.
        /// </summary>
        public new bool SetCurrent(int methodId)
        {
            if (IsPaymentMethodDissallowed(methodId))
                return false;
            // SingleOrDefault throws if two items share the id; if none match, found is null and
            // the method returns false.
            var found = Items.Where(x => x.Id == methodId).SingleOrDefault();
            if (found != null)
            {
                SelectedItem = found;
                return true;
            }
            return false;
        }

        /// <summary>
        /// An id that the locator cannot resolve counts as usable. Otherwise this repeats the first
        /// three checks in OnFilter and ignores the flags and the disallowed set.
        /// </summary>
        public bool IsPaymentMethodUsable(int paymentMethodId)
        {
            var vm = PaymentMethodViewModelLocator.TryGetViewModel(paymentMethodId);
            if (vm == null)
            {
                return true;
            }
            return vm.IsEnabled
                && vm.IsManager
                && !vm.IsDeleted;
        }

        public bool IsPaymentMethodUsable(PaymentMethodType paymentMethodType)
        {
            return IsPaymentMethodUsable((int)paymentMethodType);
        }

        #region ViewModelBase

        /// <summary>
        /// A parameter that is null or not a PaymentMethodViewModel is rejected, and so is any id
        /// in DisabledMethods.
        /// </summary>
        protected override bool OnCanAcceptCommand(object parameter)
        {
            var viewModel = parameter as PaymentMethodViewModel;
            if (viewModel == null)
                return false;

            return !DisabledMethods.Contains(viewModel.Id);
        }

        protected override void OnAcceptCommand(object parameter)
        {
            // If the parameter has another type, the cast yields null and the selection is
            // cleared.
            SelectedItem = parameter as PaymentMethodViewModel;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            // Each filter flag re-filters through DeferrRefresh rather than the immediate Refresh
            // used by DisallowMethod and AllowMethod.
            if (args.PropertyName == nameof(HideDisallowedMethods))
            {
                DeferrRefresh();
            }
            if (args.PropertyName == nameof(ShowCustomMethod))
            {
                DeferrRefresh();
            }
            if (args.PropertyName == nameof(ShowNoRefundMethod))
            {
                DeferrRefresh();
            }
            if (args.PropertyName == nameof(IsCashOnly))
            {
                DeferrRefresh();
            }
        }

        /// <summary>
        /// The checks run in order, and the first one that fails rejects the item. Example: with
        /// IsCashOnly set, an enabled, non-deleted manager Cash entry passes, while the custom
        /// payment entry is rejected by the ShowCustomMethod check or by the cash-only check. Items
        /// that pass every check still go through the base filter.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            var viewModel = obj as PaymentMethodViewModel;
            if (viewModel == null)
                return false;
            if (!viewModel.IsEnabled)
            {
                return false;
            }
            if (!viewModel.IsManager)
            {
                return false;
            }
            if (viewModel.IsDeleted)
            {
                return false;
            }
            if (!ShowCustomMethod && viewModel.Id == (int)PaymentMethodType.CustomPayment)
            {
                return false;
            }
            if (!ShowNoRefundMethod && viewModel.Id == NO_REFUND_ID)
            {
                return false;
            }
            if (IsCashOnly && viewModel.Id != (int)PaymentMethodType.Cash)
            {
                return false;
            }
            // Disallowed ids are hidden only while this flag is true. With it false they appear in
            // the list, but SetCurrent still refuses them.
            if (HideDisallowedMethods && !IsPaymentMethodAllowed(viewModel.Id))
            {
                return false;
            }
            return base.OnFilter(obj);
        }

        #endregion

        #region IPartImportsSatisfiedNotification

        public void OnImportsSatisfied()
        {
            // The source is cast with as, so a source of any other collection type is passed on as
            // null.
            SetItemSource(PaymentMethodViewModelLocator.EnumerableSource as ObservableCollection<PaymentMethodViewModel>);
            // Lists the highest DisplayOrder first.
            ItemsView.SortDescriptions.Add(new SortDescription(nameof(PaymentMethodViewModel.DisplayOrder), ListSortDirection.Descending));

            // Live filtering re-runs OnFilter when these properties change on an item, so an entry
            // that becomes deleted or disabled leaves the list at once. Changes to the flags and
            // id sets are not watched and rely on a refresh.
            LiveShapingView.LiveFilteringProperties.Add("IsEnabled");
            LiveShapingView.LiveFilteringProperties.Add("IsManager");
            LiveShapingView.LiveFilteringProperties.Add("IsDeleted");
            LiveShapingView.IsLiveFiltering = true;
            // Keeps the descending order current when an item's DisplayOrder changes.
            LiveShapingView.LiveSortingProperties.Add(nameof(PaymentMethodViewModel.DisplayOrder));
            LiveShapingView.IsLiveSorting = true;

        }

        #endregion
    }
}
