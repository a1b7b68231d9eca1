/*
 * Holds the display and delivery state of one product line in an open order. The state covers the
 * product, the ordered quantity, the delivered quantity and the quantity the user has marked as
 * delivered. Every settable property goes through SetProperty for change notification.
 * OnPropertyChanged watches UserDeliveredQuantity, derives IsUserDelivered by comparing it with
 * Quantity, and then resets commands. The override of OnResetCommands then makes the three
 * delivery commands raise CanExecuteChanged. Those commands are assigned from outside and may
 * still be null when this happens.
 */
using SharedLib;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so every order line gets its own
    /// view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OpenOrderInfoProductViewModel : ViewModel
    {
        #region Private Fields

        private Int32 productOrderId;
        private Decimal quantity;
        private Boolean isDelivered;
        private Boolean isUserDelivered;

        private Decimal deliveredQuantity;
        private Decimal userDeliveredQuantity;

        private Int32 orderLineId;
        private String productName;

        #endregion Private Fields

        #region Public Properties


        /// <summary>
        /// Assigned by whoever builds the line. It may be null until then, which OnResetCommands
        /// tolerates through the null-conditional calls.
        /// </summary>
        private IExecutionChangedAwareCommand deliverCommand;
        public IExecutionChangedAwareCommand DeliverCommand
        {
            get { return deliverCommand; }
            set { SetProperty(ref deliverCommand, value, () => DeliverCommand); }
        }

        private IExecutionChangedAwareCommand addDeliveredCommand;
        public IExecutionChangedAwareCommand AddDeliveredCommand
        {
            get { return addDeliveredCommand; }
            set { SetProperty(ref addDeliveredCommand, value, () => AddDeliveredCommand); }
        }

        private IExecutionChangedAwareCommand removeDeliveredCommand;
        public IExecutionChangedAwareCommand RemoveDeliveredCommand
        {
            get { return removeDeliveredCommand; }
            set { SetProperty(ref removeDeliveredCommand, value, () => RemoveDeliveredCommand); }
        }

        public Int32 ProductOrderId
        {
            get { return productOrderId; }
            set
            {
                SetProperty(ref productOrderId, value, () => ProductOrderId);
            }
        }
        public Int32 OrderLineId
        {
            get { return orderLineId; }
            set
            {
                SetProperty(ref orderLineId, value, () => OrderLineId);
            }
        }

        public String ProductName
        {
            get { return productName; }
            set
            {
                SetProperty(ref productName, value, () => ProductName);
            }
        }

        public Decimal Quantity
        {
            get { return quantity; }
            set
            {
                SetProperty(ref quantity, value, () => Quantity);
            }
        }
        public Boolean IsDelivered
        {
            get { return isDelivered; }
            set
            {
                SetProperty(ref isDelivered, value, () => IsDelivered);
            }
        }

        public Decimal DeliveredQuantity
        {
            get { return deliveredQuantity; }
            set
            {
                SetProperty(ref deliveredQuantity, value, () => DeliveredQuantity);
            }
        }

        /// <summary>
        /// Changing this value recomputes IsUserDelivered and refreshes the delivery commands in
        /// OnPropertyChanged.
        /// </summary>
        public Decimal UserDeliveredQuantity
        {
            get { return userDeliveredQuantity; }
            set
            {
                SetProperty(ref userDeliveredQuantity, value, () => UserDeliveredQuantity);
            }
        }

        /// <summary>
        /// Overwritten whenever UserDeliveredQuantity changes, so a value set here directly only
        /// lasts until the next change of that quantity.
        /// </summary>
        public Boolean IsUserDelivered
        {
            get { return isUserDelivered; }
            set
            {
                SetProperty(ref isUserDelivered, value, () => IsUserDelivered);
            }
        }

        private ProductType type;
        public ProductType Type
        {
            get
            {
                return type;
            }
            set
            {
                SetProperty(ref type, value, () => Type);
            }
        }

        private String userNote;
        public String UserNote
        {
            get
            {
                return userNote;
            }
            set
            {
                SetProperty(ref userNote, value, () => UserNote);
                // HasUserNote has no backing field, so it must be raised by hand after UserNote
                // changes or bindings would keep showing the old state.
                RaisePropertyChanged(() => HasUserNote);
            }
        }
        public Boolean HasUserNote
        {
            get
            {
                return !String.IsNullOrWhiteSpace(UserNote);
            }
        }

        /// <summary>
        /// The owning order's ItemQuantity skips every line that has a value here, so bundle
        /// members are not counted twice.
        /// </summary>
        private int? bundleLineId;
        public int? BundleLineId
        {
            get { return bundleLineId; }
            set
            {
                SetProperty(ref bundleLineId, value, () => BundleLineId);
            }
        }

        /// <summary>
        /// A line with the GameTime pay type makes the owning order add the voucher entry to its
        /// PaymentMethods text.
        /// </summary>
        private OrderLinePayType payType;
        public OrderLinePayType PayType
        {
            get { return payType; }
            set
            {
                SetProperty(ref payType, value, () => PayType);
            }
        }
        #endregion Public Properties

        #region Overrideables
        protected override void OnPropertyChanged(Object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            // The property is matched by its literal name, so renaming UserDeliveredQuantity
            // silently disables this logic. Only this property triggers the check; changing
            // Quantity alone does not recompute IsUserDelivered.
            if (args.PropertyName == "UserDeliveredQuantity")
            {
                // Exact decimal equality decides it. For example, Quantity 3 with
                // UserDeliveredQuantity 3.0 gives true, while 2 gives false.
                if (UserDeliveredQuantity == Quantity)
                {
                    IsUserDelivered = true;
                }
                else
                {
                    IsUserDelivered = false;
                }
                // Re-evaluates command availability after the user-delivered state has changed.
                ResetCommands();
            }
        }

        /// <summary>
        /// Null-conditional calls let this run before the commands have been assigned.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            DeliverCommand?.RaiseCanExecuteChanged();
            AddDeliveredCommand?.RaiseCanExecuteChanged();
            RemoveDeliveredCommand?.RaiseCanExecuteChanged();
        }

        #endregion Overrideables
    }
}
