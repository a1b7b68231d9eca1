/*
 * Holds one deposit transaction for display, filled from either a data-layer DepositTransaction or
 * a server-side DepositTransactionInfo. Conversion runs in one direction only: both ToSource
 * methods throw NotSupportedException. Its print command prints a receipt for opening and recharge
 * transactions when a printer is configured. The services it uses are imports, so they are present
 * only on instances created through composition.
 */
using Welvinex.DAL.Entities;
using Manager.Modules;
using Manager.Services;
using ServerService;
using SharedLib;
using SkinInterfaces;
using System;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DepositTransactionViewModel : PropertyChangedBase,
        ISourceConverter<DepositTransaction>,
        ISourceConverter<DepositTransactionInfo>
    {

        /// <summary>
        /// Builds the view model directly from an entity; this path does not go through
        /// composition, so the imported services are not set by it.
        /// </summary>
        public DepositTransactionViewModel(Welvinex.DAL.Entities.DepositTransaction source)
        {
            FromSource(source);
        }

        /// <summary>
        /// Used by MEF, which then fills the imported services; data is loaded afterwards with
        /// FromSource.
        /// </summary>
        [ImportingConstructor]
        public DepositTransactionViewModel()
        {
        }

        [Import]
        private PrintService PrintService { get; set; }
        [Import]
        private POSDeviceManagerService DeviceManager { get; set; }
        [Import]
        private IManagerMessageService MessageService { get; set; }

        [Import]
        private SharedFunctionsModule Helper { get; set; }

        #region PrintCommand

        private IExecutionChangedAwareCommand printCommand;

        /// <summary>
        /// Created on first access and then reused, so bindings always see the same command
        /// instance.
        /// </summary>
        public IExecutionChangedAwareCommand PrintCommand
        {
            get
            {
                if (printCommand is null)
                    printCommand = new SimpleCommand<object, object>(OnCanPrintCommand, OnPrintCommand);

                return printCommand;
            }
        }

        #endregion

        #region User

        private IUserViewModel user;

        public IUserViewModel User
        {
            get => user;
            set => SetProperty(ref user, value);
        }

        #endregion

        #region UserOperator

        private IUserViewModel userOperator;

        public IUserViewModel UserOperator
        {
            get => userOperator;
            set => SetProperty(ref userOperator, value);
        }

        #endregion

        #region Id

        private int id;

        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        #endregion

        #region Amount

        private decimal amount;

        public decimal Amount
        {
            get => amount;
            set => SetProperty(ref amount, value);
        }

        #endregion

        #region Balance

        private decimal balance;

        public decimal Balance
        {
            get => balance;
            set => SetProperty(ref balance, value);
        }

        #endregion

        #region Type

        private DepositTransactionType type;

        public DepositTransactionType Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        #endregion

        #region IsVoided

        private bool isVoided;

        public bool IsVoided
        {
            get => isVoided;
            set => SetProperty(ref isVoided, value);
        }

        #endregion

        #region VoidedDate

        private DateTime? voidedDate;

        public DateTime? VoidedDate
        {
            get => voidedDate;
            set => SetProperty(ref voidedDate, value);
        }

        #endregion

        #region DepositPaymentId

        private int? depositPaymentId;

        public int? DepositPaymentId
        {
            get => depositPaymentId;
            set => SetProperty(ref depositPaymentId, value);
        }

        #endregion

        #region IsVoid

        private bool isVoid;

        public bool IsVoid
        {
            get => isVoid;
            set => SetProperty(ref isVoid, value);
        }

        #endregion

        #region CreatedTime

        private DateTime createdTime;

        public DateTime CreatedTime
        {
            get => createdTime;
            set => SetProperty(ref createdTime, value);
        }

        #endregion

        #region ModifiedTime

        private DateTime? modifiedTime;

        public DateTime? ModifiedTime
        {
            get => modifiedTime;
            set => SetProperty(ref modifiedTime, value);
        }

        #endregion

        #region CreatedBy

        private int? createdBy;

        public int? CreatedBy
        {
            get => createdBy;
            set => SetProperty(ref createdBy, value);
        }

        #endregion

        #region ModifiedBy

        private int? modifiedBy;

        public int? ModifiedBy
        {
            get => modifiedBy;
            set => SetProperty(ref modifiedBy, value);
        }

        #endregion

        #region UserId

        private int userId;

        public int UserId
        {
            get => userId;
            set => SetProperty(ref userId, value);
        }

        #endregion

        #region PaymentMethodId

        private int? paymentMethodId;

        public int? PaymentMethodId
        {
            get => paymentMethodId;
            set => SetProperty(ref paymentMethodId, value);
        }

        #endregion

        #region PaymentMethodName

        private string paymentMethodName;

        public string PaymentMethodName
        {
            get => paymentMethodName;
            set => SetProperty(ref paymentMethodName, value);
        }

        #endregion

        /// <summary>
        /// Maps the stored method id onto the enum by casting. A missing id is treated as Custom.
        /// </summary>
        public PaymentMethodType PaymentMethodType
        {
            get
            {
                if (PaymentMethodId.HasValue)
                    return (PaymentMethodType)PaymentMethodId.Value;
                else
                    return PaymentMethodType.Custom;
            }
        }

        /// <summary>
        /// Receipts exist only for Opening and Recharge transactions, and only when the device
        /// manager has a printer configuration.
        /// </summary>
        private bool OnCanPrintCommand(object param)
        {
            if (Type != DepositTransactionType.Opening && Type != DepositTransactionType.Recharge)
                return false;
            
            return DeviceManager.HasPrinterConfiguration;
        }

        /// <summary>
        /// Async void command handler: errors cannot reach a caller, so they are caught and shown
        /// to the user. The flag tells the print service whether the receipt is for a recharge.
        /// </summary>
        private async void OnPrintCommand(object param)
        {
            try
            {
                await PrintService.PrintDepositTransactionReceiptAsync(id, Type == DepositTransactionType.Recharge);
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        #region Source Converters

        /// <summary>
        /// Copies the entity's core fields only; payment method, void state and modification user
        /// are left unchanged.
        /// </summary>
        public void FromSource(DepositTransaction source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            Type = source.Type;
            Amount = source.Amount;
            Balance = source.Balance;
            UserId = source.UserId;
            CreatedTime = source.CreatedTime;
            ModifiedTime = source.ModifiedTime;
            CreatedBy = source.CreatedById;
        }

        public DepositTransaction ToSource()
        {
            throw new NotSupportedException();
        }

        DepositTransactionInfo ISourceConverter<DepositTransactionInfo>.ToSource()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the Current* fields of the info object, so Id, Type, Balance and CreatedTime
        /// describe the transaction the info currently points to.
        /// </summary>
        public void FromSource(DepositTransactionInfo source)
        {
            if (source == null)
                throw new ArgumentException(nameof(source));

            Id = source.CurrentTransactionId;
            Type = source.CurrentTransactionType;
            Amount = source.Amount;
            Balance = source.CurrentBalance;
            UserId = source.UserId;
            CreatedTime = source.CurrentTransactionDate;
            CreatedBy = source.CreatedById;
            PaymentMethodId = source.PaymentMethodId;
            PaymentMethodName = source.PaymentMethodName;
            IsVoided = source.IsVoided;
            VoidedDate = source.VoidedDate;
            DepositPaymentId = source.DepositPaymentId;
            IsVoid = source.IsVoid;
        }

        #endregion
    }
}
