using Welvinex;
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents the view model class for taxes view.
    /// </summary>
    [Export()]
    public class TaxesViewModel : ItemsListViewModelBaseOfType<TaxViewModel, TaxesView>
    {
        private decimal timeSaleVAT;
        private string businessVatId;
        private GlobalTaxSystems globalTaxSystem;
        private int productsTaxSystemType;
        private int servicesTaxSystemType;
        private bool treatDepositsAsService;
        private string depositServiceName;
        /// <summary>
        /// Nullable, so no rate is selected until one is chosen.
        /// </summary>
        private VatRates? selectedVatRate;
        private AdvancePaymentTypes? selectedAdvancePaymentType;

        /// <summary>
        /// Creates a new instance of <see cref="TaxesViewModel"/> class.
        /// </summary>
        /// <param name="view">Parent view for which this data context is set</param>
        [ImportingConstructor()]
        public TaxesViewModel(TaxesView view) : base(view)
        {
            IsValidatingNewItems = true;
            IsTrackingModifications = true;
            IsUpdatingItemOrder = true;
        }
        /// <summary>
        /// Gets localization service.
        /// </summary>
        [Import]
        LocalizationService LocalizationService { get; set; }
        /// <summary>
        /// Gets composition service.
        /// </summary>
        [Import]
        CompositionService CompositionService { get; set; }

        /// <summary>
        /// Gets or sets value of timed sale VAT.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 100)]
        public decimal TimeSaleVAT
        {
            get => timeSaleVAT;
            // Values outside 0 to 100 are reported through the Range attribute.
            set => SetPropertyAndValidate(ref timeSaleVAT, value);
        }
        /// <summary>
        /// Gets or sets Business VAT ID to be shown on receipts
        /// </summary>
        public string BusinessVatId
        {
            get => businessVatId;
            set => SetPropertyAndValidate(ref businessVatId, value);
        }
        /// <summary>
        /// Gets or sets global tax system.
        /// </summary>
        public GlobalTaxSystems GlobalTaxSystem
        {
            get => globalTaxSystem;
            set => SetPropertyAndValidate(ref globalTaxSystem, value);
        }
        /// <summary>
        /// Gets or sets taxation system type for products.
        /// </summary>
        public int ProductsTaxSystemType
        {
            get => productsTaxSystemType;
            set => SetPropertyAndValidate(ref productsTaxSystemType, value);
        }
        /// <summary>
        /// Gets or sets taxation system type for services.
        /// </summary>
        public int ServicesTaxSystemType
        {
            get => servicesTaxSystemType;
            set => SetPropertyAndValidate(ref servicesTaxSystemType, value);
        }
        /// <summary>
        /// Gets or sets a value that indicates if deposits are treated by service tax.
        /// </summary>
        public bool TreatDepositsAsService
        {
            get => treatDepositsAsService;
            set
            {
                SetPropertyAndValidate(ref treatDepositsAsService, value);
                // EnableDepositServiceName is derived from this value, so its bindings must be
                // told to re-read it.
                RaisePropertyChanged(nameof(EnableDepositServiceName));
            }
        }
        /// <summary>
        /// Gets or sets name of service tax.
        /// </summary>
        public string DepositServiceName
        {
            get => depositServiceName;
            set => SetPropertyAndValidate(ref depositServiceName, value);
        }

        private bool enableFiscalPrinter;
        /// <summary>
        /// Gets or sets a value that represents if fiscal printer is enabled.
        /// </summary>
        public bool EnableFiscalPrinter
        {
            get => enableFiscalPrinter;
            set
            {
                SetPropertyAndValidate(ref enableFiscalPrinter, value);
                RaisePropertyChanged(nameof(EnableDepositServiceName));
            }
        }

        /// <summary>
        /// Gets or sets a value that represents selected VAT value.
        /// </summary>
        public VatRates? SelectedVatRate
        {
            get => selectedVatRate;
            set
            {
                SetPropertyAndValidate(ref selectedVatRate, value);
                RaisePropertyChanged(nameof(SelectedVatRate));
            }
        }
        /// <summary>
        /// Gets or sets a value that represents selected advance payment value.
        /// </summary>
        public AdvancePaymentTypes? SelectedAdvancePaymentType
        {
            get => selectedAdvancePaymentType;
            set
            {
                SetPropertyAndValidate(ref selectedAdvancePaymentType, value);
                RaisePropertyChanged(nameof(SelectedAdvancePaymentType));
            }
        }
        private Dictionary<GlobalTaxSystems, string> availableGlobalTaxSystems;
        /// <summary>
        /// Gets a <see cref="Dictionary"/> containing available global tax systems.
        /// </summary>
        public Dictionary<GlobalTaxSystems, string> AvailableGlobalTaxSystems
        {
            get
            {
                // Built once on first read, so the labels stay in the language active at that
                // moment. LocalizationService is a property import and is set only after
                // construction, so this must not be read from the constructor.
                if (availableGlobalTaxSystems == null)
                {
                    // Only these two global systems are offered for selection.
                    availableGlobalTaxSystems = new Dictionary<GlobalTaxSystems, string>()
                    {
                        { GlobalTaxSystems.Invisible, LocalizationService.Loc(GlobalTaxSystems.Invisible) },
                        { GlobalTaxSystems.AddToProduct, LocalizationService.Loc(GlobalTaxSystems.AddToProduct) }
                    };
                }
                return availableGlobalTaxSystems;
            }
        }
        private Dictionary<int, string> taxSystemTypes;
        /// <summary>
        /// Gets a <see cref="Dictionary"/> containing available taxation systems.
        /// </summary>
        public Dictionary<int, string> TaxSystemTypes
        {
            get
            {
                // Keys are the values held by ProductsTaxSystemType and ServicesTaxSystemType, so
                // renumbering a key changes what an already set value means. Cached on first read,
                // like the global systems.
                if (taxSystemTypes == null)
                {
                    taxSystemTypes = new Dictionary<int, string>()
                    {
                        { 0, LocalizationService.Loc("TAX_SYSTEM_TYPE_DEFAULT") },
                        { 1, LocalizationService.Loc("TAX_SYSTEM_TYPE_MAIN") },
                        { 2, LocalizationService.Loc("TAX_SYSTEM_TYPE_SIMPLIFIED_SYSTEM_INCOME_TAXATION") },
                        { 3, LocalizationService.Loc("TAX_SYSTEM_TYPE_SIMPLIFIED_SYSTEM_INCOME_MINUS_EXPENSES") },
                        { 4, LocalizationService.Loc("TAX_SYSTEM_TYPE_SINGLE_AGRICULTURAL_TAX") },
                        { 5, LocalizationService.Loc("TAX_SYSTEM_TYPE_PATENT_SYSTEM") }
                    };
                }
                return taxSystemTypes;
            }
        }
        /// <summary>
        /// Gets a list of available VAT rates.
        /// </summary>
        public IEnumerable<SelectDisplayViewModel<VatRates>> VatRates
        {
            // Rebuilt on every read. It lists every VatRates member in ascending numeric order and
            // creates new display objects each time.
            get => Enum.GetValues(typeof(VatRates)).OfType<VatRates>().Select(x => new SelectDisplayViewModel<VatRates>()
            {
                DisplayValue = LocalizationService.Loc(x),
                Value = x
            });
        }
        /// <summary>
        /// Gets a list of available advance payment types.
        /// </summary>
        public IEnumerable<SelectDisplayViewModel<AdvancePaymentTypes>> AdvancePaymentTypes
        {
            // Same pattern as VatRates, covering every AdvancePaymentTypes member.
            get => Enum.GetValues(typeof(AdvancePaymentTypes)).OfType<AdvancePaymentTypes>().Select(x => new SelectDisplayViewModel<AdvancePaymentTypes>()
            {
                DisplayValue = LocalizationService.Loc(x),
                Value = x
            });
        }
        /// <summary>
        /// Gets a value that represents when deposit tax name should be enabled or not.
        /// </summary>
        [SharedLib.IgnorePropertyModification()]
        public bool EnableDepositServiceName => TreatDepositsAsService;
        /// <summary>
        /// Creates a new <see cref="TaxViewModel"/>.
        /// </summary>
        /// <returns>Returns new <see cref="TaxViewModel"/>.</returns>
        protected override TaxViewModel OnCreateNew() => CompositionService.GetExportedValue<TaxViewModel>();
    }
}
