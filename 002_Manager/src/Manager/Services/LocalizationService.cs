/*
 * Supplies localized text for the Manager UI. It looks up resource strings through the
 * WPFLocalizeExtension LocalizeDictionary and builds the label lists that enum and numeric
 * settings are shown with. The Loc overloads form one chain: an enum member becomes a resource
 * key, the key becomes "Manager:Strings:key", and LocFQN resolves that in a culture that defaults
 * to the current thread's culture. The numeric and Enum-keyed dictionaries are built on first read
 * and then cached. The enum display lists stay null until MEF calls OnImportsSatisfied.
 */
using Welvinex;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using CoreLib;
using System.Globalization;
using WPFLocalizeExtension.Engine;
using System.Collections;
using System.Windows.Markup;
using WPFLocalizeExtension.Providers;
using Manager.Properties;
using ServerService;
using ServerService.Reporting;
using Manager.ViewModels;

namespace Manager.Services
{
    /// <summary>
    /// MEF exports the class under both its own type and ILocalizationService, so importers can ask
    /// for either contract.
    /// </summary>
    [Export]
    [Export(typeof(ILocalizationService))]
    public class LocalizationService : PropertyChangedBase, ILocalizationService, IPartImportsSatisfiedNotification
    {

        /// <summary>
        /// MEF builds the object through this empty constructor. The display lists are filled
        /// later, in OnImportsSatisfied, so they are null until composition finishes.
        /// </summary>
        [ImportingConstructor]
        public LocalizationService()
        {
        }

        /// <summary>
        /// Each of these backing fields stays null until its property is first read. The strings
        /// cached there come from the culture current at that first read and are not rebuilt when
        /// the culture changes.
        /// </summary>
        Dictionary<int, string> maxUsersTypes;

        Dictionary<int, string> qualities;

        Dictionary<int, string> intervals;

        Dictionary<int, string> maxRecords;

        Dictionary<Enum, string> expireAfterTypes;

        Dictionary<Enum, string> moduleScopes;
        /// <summary>
        /// Keys are boxed ExpireAfterType members. A member of another enum type with the same
        /// number compares unequal under Enum equality, so it finds no entry.
        /// </summary>
        public Dictionary<Enum, string> ExpireAfterTypes
        {
            get
            {
                if (expireAfterTypes == null)
                {
                    // The labels are plural forms and are resolved once, through Loc(string), when
                    // the dictionary is created.
                    expireAfterTypes = new Dictionary<Enum, string>
                    {
                        { ExpireAfterType.Day, Loc("DAY_PLURAL")},
                        { ExpireAfterType.Hour, Loc("HOUR_PLURAL")},
                        { ExpireAfterType.Minute, Loc("MINUTE_PLURAL")}
                    };
                }
                return expireAfterTypes;
            }
        }

        /// <summary>
        /// Keys rise from 25 to 100 as the level label rises, so a larger key means a higher level.
        /// </summary>
        public Dictionary<int, string> Qualities
        {
            get
            {
                if (qualities == null)
                {
                    qualities = new Dictionary<int, string>();
                    qualities.Add(25, Loc("LEVEL_LOW"));
                    qualities.Add(50, Loc("LEVEL_MEDIUM"));
                    qualities.Add(75, Loc("LEVEL_HIGH"));
                    qualities.Add(100, Loc("LEVEL_ULTRA"));
                }

                return qualities;
            }
        }

        /// <summary>
        /// The order here is the opposite of Qualities: a smaller key carries a higher level label.
        /// For example, Intervals[500] gives the LEVEL_HIGH text and Intervals[2500] gives the
        /// LEVEL_LOW text.
        /// </summary>
        public Dictionary<int, string> Intervals
        {
            get
            {
                if (intervals == null)
                {
                    intervals = new Dictionary<int, string>();
                    intervals.Add(2500, Loc("LEVEL_LOW"));
                    intervals.Add(1000, Loc("LEVEL_MEDIUM"));
                    intervals.Add(500, Loc("LEVEL_HIGH"));
                    intervals.Add(250, Loc("LEVEL_ULTRA"));
                }

                return intervals;
            }
        }

        /// <summary>
        /// The enum members are written with the SharedLib prefix. Inside this class, a bare
        /// ModuleScopes in an expression would resolve to this Dictionary property, not to the enum
        /// type.
        /// </summary>
        public Dictionary<Enum, string> ModuleScopes
        {
            get
            {
                if (moduleScopes == null)
                {
                    moduleScopes = new Dictionary<Enum, string>
                    {
                        { SharedLib.ModuleScopes.Client, Loc("MODULE_CLIENT")},
                        { SharedLib.ModuleScopes.Manager, Loc("MODULE_MANAGER")},
                        { SharedLib.ModuleScopes.Server, Loc("MODULE_SERVER")},
                        { SharedLib.ModuleScopes.Global, Loc("MODULE_GLOBAL")}
                    };
                }
                return moduleScopes;
            }
        }

        /// <summary>
        /// Holds the sentinels 0 (UNSET) and -1 (UNLIMITED), then the values 2 through 999 as plain
        /// numerals. That makes 1000 entries, with no key 1, and the indexer throws
        /// KeyNotFoundException for any key not listed.
        /// </summary>
        public Dictionary<int, string> MaximUsersTypes
        {
            get
            {
                if (maxUsersTypes == null)
                {
                    maxUsersTypes = new Dictionary<int, string>() {
                        { 0, Loc("UNSET") },
                        { -1, Loc("UNLIMITED") }
                         };
                    // The loop starts at 2 and stops before 1000. Its keys cannot collide with the
                    // 0 and -1 sentinels, so Add does not throw for a duplicate.
                    for (int i = 2; i < 1000; i++)
                    {
                        maxUsersTypes.Add(i, i.ToString());
                    }
                }

                return maxUsersTypes;
            }
        }

        /// <summary>
        /// The numeric labels are not localized; only the UNLIMITED label goes through Loc.
        /// int.MaxValue is the key for that label, so every key stays a number and the unlimited
        /// choice sorts last by key.
        /// </summary>
        public Dictionary<int, string> MaxRecords
        {
            get
            {
                if (maxRecords == null)
                {
                    maxRecords = new Dictionary<int, string>() {
                        { 10, "10" },
                        { 50, "50" },
                        { 100, "100" },
                        { 200, "200" },
                        { 500, "500" },
                        { int.MaxValue, Loc("UNLIMITED") }
                         };
                }

                return maxRecords;
            }
        }

        /// <summary>
        /// Each display list from here down has the same shape: a field read back unchanged by the
        /// getter, and a protected setter that assigns through SetProperty from
        /// PropertyChangedBase. OnImportsSatisfied is the only place in this class that assigns
        /// them.
        /// </summary>
        IEnumerable<SelectDisplayViewModel<ProductType>> productTypesDisplay;
        public IEnumerable<SelectDisplayViewModel<ProductType>> ProductTypesDisplay
        {
            get { return productTypesDisplay; }
            protected set { SetProperty(ref productTypesDisplay, value); }
        }

        IEnumerable<SelectDisplayViewModel<ProductFilterTypes>> productFiltersDisplay;
        public IEnumerable<SelectDisplayViewModel<ProductFilterTypes>> ProductFiltersDisplay
        {
            get { return productFiltersDisplay; }
            protected set { SetProperty(ref productFiltersDisplay, value); }
        }

        IEnumerable<SelectDisplayViewModel<ProductStockFilterTypes>> productStockFiltersDisplay;

        public IEnumerable<SelectDisplayViewModel<ProductStockFilterTypes>> ProductStockFiltersDisplay
        {
            get { return productStockFiltersDisplay; }
            protected set { SetProperty(ref productStockFiltersDisplay, value); }
        }

        IEnumerable<SelectDisplayViewModel<PurchaseOptionType>> purchaseOptionsDisplay;
        public IEnumerable<SelectDisplayViewModel<PurchaseOptionType>> PurchaseOptionsDisplay
        {
            get { return purchaseOptionsDisplay; }
            protected set { SetProperty(ref purchaseOptionsDisplay, value); }
        }

        IEnumerable<SelectDisplayViewModel<ExpireFromOptionType>> expireFromOptionsDisplay;
        public IEnumerable<SelectDisplayViewModel<ExpireFromOptionType>> ExpireFromOptionsDisplay
        {
            get { return expireFromOptionsDisplay; }
            protected set { SetProperty(ref expireFromOptionsDisplay, value); }
        }

        IEnumerable<SelectDisplayViewModel<BillRateStepAction>> billRateStepActionDisplay;
        public IEnumerable<SelectDisplayViewModel<BillRateStepAction>> BillRateStepActionDisplay
        {
            get { return billRateStepActionDisplay; }
            protected set { SetProperty(ref billRateStepActionDisplay, value); }
        }


        IEnumerable<SelectDisplayViewModel<HostType>> hostTypesDisplay;
        public IEnumerable<SelectDisplayViewModel<HostType>> HostTypesDisplay
        {
            get { return hostTypesDisplay; }
            protected set { SetProperty(ref hostTypesDisplay, value); }
        }

        IEnumerable<SelectDisplayViewModel<TaskType>> taskTypesDisplay;
        public IEnumerable<SelectDisplayViewModel<TaskType>> TaskTypesDisplay
        {
            get { return taskTypesDisplay; }
            protected set { SetProperty(ref taskTypesDisplay, value); }
        }

        IEnumerable<SelectDisplayViewModel<DurationRange>> durationTypeDisplay;
        public IEnumerable<SelectDisplayViewModel<DurationRange>> DurationTypeDisplay
        {
            get { return durationTypeDisplay; }
            protected set { SetProperty(ref durationTypeDisplay, value); }
        }


        /// <summary>
        /// The backing field name differs from its property's name, FilterDirectionDisplay. Only
        /// the property name is public.
        /// </summary>
        IEnumerable<SelectDisplayViewModel<FilterResultDirection>> filterDirection;
        public IEnumerable<SelectDisplayViewModel<FilterResultDirection>> FilterDirectionDisplay
        {
            get { return filterDirection; }
            protected set { SetProperty(ref filterDirection, value); }
        }

        IEnumerable<SelectDisplayViewModel<DepositTransactionType>> balanceTransactionType;

        public IEnumerable<SelectDisplayViewModel<DepositTransactionType>> BalanceTransactionTypes
        {
            get { return balanceTransactionType; }
            protected set { SetProperty(ref balanceTransactionType, value); }
        }

        IEnumerable<SelectDisplayViewModel<StockTransactionType>> stockTransactionType;

        public IEnumerable<SelectDisplayViewModel<StockTransactionType>> StockTransactionTypes
        {
            get { return stockTransactionType; }
            protected set { SetProperty(ref stockTransactionType, value); }
        }

        IEnumerable<SelectDisplayViewModel<RegisterTransactionType>> registerTransactionType;

        public IEnumerable<SelectDisplayViewModel<RegisterTransactionType>> RegisterTransactionTypes
        {
            get { return registerTransactionType; }
            protected set { SetProperty(ref registerTransactionType, value); }
        }

        IEnumerable<SelectDisplayViewModel<OrderStatus>> orderStatusTypes;

        public IEnumerable<SelectDisplayViewModel<OrderStatus>> OrderStatusTypes
        {
            get { return orderStatusTypes; }
            protected set { SetProperty(ref orderStatusTypes, value); }
        }

        IEnumerable<SelectDisplayViewModel<InvoiceStatus>> invoiceStatusTypes;

        public IEnumerable<SelectDisplayViewModel<InvoiceStatus>> InvoiceStatusTypes
        {
            get { return invoiceStatusTypes; }
            protected set { SetProperty(ref invoiceStatusTypes, value); }
        }

        IEnumerable<SelectDisplayViewModel<ProductSortOptionType>> productSortOptionsTypes;

        public IEnumerable<SelectDisplayViewModel<ProductSortOptionType>> ProductSortOptionTypes
        {
            get { return productSortOptionsTypes; }
            protected set { SetProperty(ref productSortOptionsTypes, value); }
        }

        IEnumerable<SelectDisplayViewModel<ShiftOption>> shiftOptionTypes;

        public IEnumerable<SelectDisplayViewModel<ShiftOption>> ShiftOptionTypes
        {
            get { return shiftOptionTypes; }
            protected set { SetProperty(ref shiftOptionTypes, value); }
        }

        IEnumerable<SelectDisplayViewModel<RunMode>> runModes;
        public IEnumerable<SelectDisplayViewModel<RunMode>> RunModes
        {
            get { return runModes; }
            protected set { SetProperty(ref runModes, value); }
        }

        IEnumerable<SelectDisplayViewModel<PowerSaveMode>> powerSaveModes;
        public IEnumerable<SelectDisplayViewModel<PowerSaveMode>> PowerSaveModes
        {
            get { return powerSaveModes; }
            protected set { SetProperty(ref powerSaveModes, value); }
        }

        /// <summary>
        /// The property shares its name with the enum type. In typeof and in generic arguments the
        /// name still means the enum type, because those are type contexts, while elsewhere in
        /// expressions it means this property.
        /// </summary>
        IEnumerable<SelectDisplayViewModel<UserGroupUseType>> userGroupUseType;
        public IEnumerable<SelectDisplayViewModel<UserGroupUseType>> UserGroupUseType
        {
            get { return userGroupUseType; }
            protected set { SetProperty(ref userGroupUseType, value); }
        }

        /// <summary>
        /// Same name sharing as UserGroupUseType: typeof(ReportTypes) in OnImportsSatisfied
        /// resolves to the enum, not to this property.
        /// </summary>
        IEnumerable<SelectDisplayViewModel<ReportTypes>> reportTypes;
        public IEnumerable<SelectDisplayViewModel<ReportTypes>> ReportTypes
        {
            get { return reportTypes; }
            protected set { SetProperty(ref reportTypes, value); }
        }

        /// <summary>
        /// Searches the default resoure dictionary (specific to the executing assembly using current culture) for the given key.
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public string Loc(Enum enumValue)
        {
            // The resource key comes from a LocalizedAttribute on the enum member, read through
            // the EnumeratorExtension helper.
            LocalizedAttribute attr = EnumeratorExtension.GetAttributeOfType<LocalizedAttribute>(enumValue);
            if (attr != null)
            {
                // If the attribute's ResourceKey is blank, this returns null, not the member name,
                // because Loc<T> returns default(T) for blank keys.
                return Loc(attr.ResourceKey);
            }

            // A member with no LocalizedAttribute falls back to its enum name, so the UI shows the
            // raw identifier instead of localized text.
            return enumValue.ToString();
        }

        /// <summary>
        /// Searches the default resoure dictionary (specific to the executing assembly using current culture) for the given key.
        /// </summary>
        /// <param name="key">Key for resource strings</param>
        /// <returns></returns>
        public string Loc(string key)
        {
            return Loc<string>(key);
        }

        public string LocUpper(string key)
        {
            // ToUpper with no argument uses the current culture's casing rules. The
            // null-conditional passes a null lookup result through instead of throwing.
            return Loc(key)?.ToUpper();
        }

        public string LocLower(string key)
        {
            // Same as LocUpper but lowercases, again with the current culture's rules, and passes
            // null through.
            return Loc(key)?.ToLower();
        }
        /// <summary>
        /// Searches the default resoure dictionary (specific to the executing assembly using current culture) for the given key.
        /// </summary>
        /// <param name="key">Key for resource strings</param>
        /// <returns></returns>
        public T Loc<T>(string key)
        {
            // The culture is taken from the current thread, not from LocalizeDictionary's own
            // culture setting, so code running on another thread may get a different language.
            return Loc<T>(key, Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Searches the default resoure dictionary (specific to the executing assembly) for the given key.
        /// </summary>
        /// <param name="key">Key for resource strings</param>
        /// <returns></returns>
        public T Loc<T>(string key, CultureInfo culture)
        {
            // Blank keys are caught here so that FormatFQN, which throws ArgumentNullException for
            // a blank key, is never reached from this path.
            if (string.IsNullOrWhiteSpace(key))
                return default(T);

            // The assembly and dictionary names are fixed, so every short key is looked up only in
            // the Manager assembly's Strings resources. For example, the key "UNSET" becomes
            // "Manager:Strings:UNSET".
            string fqn = FormatFQN("Manager", "Strings", key);

            return LocFQN<T>(fqn, culture);
        }

        /// <summary>
        /// Searches the passed resource dictionary (specific to the executing assembly) for the given key using the current culture
        /// </summary>
        /// <param name="fqn">"Fully Qualified Name" adhering to the following format: AssemblyName:ResourceDirectory:Key</param>
        /// <returns></returns>
        public T LocFQN<T>(string fqn)
        {
            return LocFQN<T>(fqn, Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Searches the passed resource dictionary (specific to the executing assembly) for the given key using the passed culture
        /// </summary>
        /// <param name="fqn">"Fully Qualified Name" adhering to the following format: AssemblyName:ResourceDirectory:Key</param>
        /// <param name="culture">"Localization culture"</param>
        /// <returns></returns>
        public T LocFQN<T>(string fqn, CultureInfo culture)
        {
            // Blank input returns default(T): null for string and other reference types, zero-like
            // for value types.
            if (string.IsNullOrWhiteSpace(fqn))
                return default(T);

            LocalizeDictionary l = LocalizeDictionary.Instance;

            // If the LocalizeDictionary singleton is not available, the lookup quietly returns
            // default(T) instead of throwing.
            if (l == null)
                return default(T);

            // Casting null to DependencyObject selects the GetLocalizedObject overload that takes
            // a target object while tying the lookup to no UI element. The (T) cast throws
            // InvalidCastException if the stored resource is not a T, and throws
            // NullReferenceException if T is a value type and the result is null.
            return (T)l.GetLocalizedObject(fqn, (DependencyObject)null, culture);
        }

        /// <summary>
        /// Builds a fully qualified resource string (FQN).
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="resourceDictionary"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public string FormatFQN(string assemblyName, string resourceDictionary, string key)
        {
            // All three parts are required. Whitespace-only strings are rejected as well as null,
            // each with ArgumentNullException naming the offending parameter.
            if (string.IsNullOrWhiteSpace(assemblyName))
                throw new ArgumentNullException(nameof(assemblyName));
            if (string.IsNullOrWhiteSpace(resourceDictionary))
                throw new ArgumentNullException(nameof(resourceDictionary));
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));

            // Joins the parts with colons in the AssemblyName:ResourceDirectory:Key form that
            // LocFQN expects.
            return string.Format("{0}:{1}:{2}", assemblyName, resourceDictionary, key);
        }

        /// <summary>
        /// Updates the list of cultures by re-scanning the folder the passed assembly and resource dictionary live in
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="resourceDictionary"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public bool UpdateDictionary(string assemblyName, string resourceDictionary)
        {
            if (string.IsNullOrWhiteSpace(assemblyName))
                throw new ArgumentNullException(nameof(assemblyName));
            if (string.IsNullOrWhiteSpace(resourceDictionary))
                throw new ArgumentNullException(nameof(resourceDictionary));

            // The rescan only works with a RESX-based provider. Any other default provider makes
            // this return false without doing anything.
            ResxLocalizationProviderBase rlpb = LocalizeDictionary.Instance.DefaultProvider as ResxLocalizationProviderBase;

            if (rlpb == null)
                return false;

            // The boolean result comes straight from the provider's UpdateCultureList.
            return rlpb.UpdateCultureList(assemblyName, resourceDictionary);
        }

        /// <summary>
        /// MEF calls this once imports are satisfied. Each assignment stores a deferred LINQ query,
        /// not a built list: Loc runs, and new SelectDisplayViewModel objects are created, every
        /// time a list is enumerated. Labels therefore follow the culture in effect at enumeration
        /// time, and two enumerations yield different item instances. Enum.GetValues returns
        /// members ordered by their numeric value, not by declaration order, and OfType turns that
        /// untyped Array into a typed sequence.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.ProductTypesDisplay = Enum.GetValues(typeof(ProductType))
                 .OfType<ProductType>()
                 .Select(x => new SelectDisplayViewModel<ProductType>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            // Only members that carry CanUserAssignAttribute with Assignable set to true are kept.
            // A member with no attribute at all is excluded, just like one marked false.
            this.ProductFiltersDisplay =
                Enum.GetValues(typeof(ProductFilterTypes))
                    .OfType<ProductFilterTypes>()
                    .Where(e => e.HasCustomAttribute<CanUserAssignAttribute>() && e.GetAttributeOfType<CanUserAssignAttribute>().Assignable)
                    .Select(x => new SelectDisplayViewModel<ProductFilterTypes>
                    {
                        DisplayValue = this.Loc(x),
                        Value = x
                    });

            // Unlike ProductFiltersDisplay, stock filters are not filtered, so every member of the
            // enum appears.
            this.ProductStockFiltersDisplay =
                Enum.GetValues(typeof(ProductStockFilterTypes))
                    .OfType<ProductStockFilterTypes>()
                    .Select(x => new SelectDisplayViewModel<ProductStockFilterTypes>
                    {
                        DisplayValue = this.Loc(x),
                        Value = x
                    });

            this.PurchaseOptionsDisplay = Enum.GetValues(typeof(PurchaseOptionType))
                 .OfType<PurchaseOptionType>()
                 .Select(x => new SelectDisplayViewModel<PurchaseOptionType>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            this.ExpireFromOptionsDisplay = Enum.GetValues(typeof(ExpireFromOptionType))
                 .OfType<ExpireFromOptionType>()
                 .Select(x => new SelectDisplayViewModel<ExpireFromOptionType>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            this.BillRateStepActionDisplay = Enum.GetValues(typeof(BillRateStepAction))
                 .OfType<BillRateStepAction>()
                 .Select(x => new SelectDisplayViewModel<BillRateStepAction>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            this.HostTypesDisplay = Enum.GetValues(typeof(HostType))
                 .OfType<HostType>()
                 .Select(x => new SelectDisplayViewModel<HostType>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            this.DurationTypeDisplay = Enum.GetValues(typeof(DurationRange))
                 .OfType<DurationRange>()
                 .Select(x => new SelectDisplayViewModel<DurationRange>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            this.FilterDirectionDisplay = Enum.GetValues(typeof(FilterResultDirection))
                .OfType<FilterResultDirection>()
                .Select(x => new SelectDisplayViewModel<FilterResultDirection>
                {
                    DisplayValue = this.Loc(x),
                    Value = x,
                });

            // Task types use the same opt-in rule as product filters: a member shows only if it
            // carries CanUserAssignAttribute with Assignable true.
            this.TaskTypesDisplay = Enum.GetValues(typeof(TaskType))
                .OfType<TaskType>()
                .Where(e => e.HasCustomAttribute<CanUserAssignAttribute>() && e.GetAttributeOfType<CanUserAssignAttribute>().Assignable)
                .Select(x => new SelectDisplayViewModel<TaskType>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            // The public property is named BalanceTransactionTypes, but its items come from
            // DepositTransactionType.
            this.BalanceTransactionTypes = Enum.GetValues(typeof(DepositTransactionType))
                .OfType<DepositTransactionType>()
                .Select(x => new SelectDisplayViewModel<DepositTransactionType>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            this.StockTransactionTypes = Enum.GetValues(typeof(StockTransactionType))
                .OfType<StockTransactionType>()
                .Select(x => new SelectDisplayViewModel<StockTransactionType>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            this.RegisterTransactionTypes = Enum.GetValues(typeof(RegisterTransactionType))
                .OfType<RegisterTransactionType>()
                .Select(x => new SelectDisplayViewModel<RegisterTransactionType>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            this.OrderStatusTypes = Enum.GetValues(typeof(OrderStatus))
                .OfType<OrderStatus>()
                .Select(x => new SelectDisplayViewModel<OrderStatus>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            this.InvoiceStatusTypes = Enum.GetValues(typeof(InvoiceStatus))
                .OfType<InvoiceStatus>()
                .Select(x => new SelectDisplayViewModel<InvoiceStatus>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            this.ProductSortOptionTypes = Enum.GetValues(typeof(ProductSortOptionType))
                 .OfType<ProductSortOptionType>()
                 .Select(x => new SelectDisplayViewModel<ProductSortOptionType>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            this.ShiftOptionTypes = Enum.GetValues(typeof(ShiftOption))
                .OfType<ShiftOption>()
                .Select(x => new SelectDisplayViewModel<ShiftOption>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            this.RunModes = Enum.GetValues(typeof(RunMode))
                 .OfType<RunMode>()
                 .Select(x => new SelectDisplayViewModel<RunMode>
                 {
                     DisplayValue = this.Loc(x),
                     Value = x
                 });

            this.PowerSaveModes = Enum.GetValues(typeof(PowerSaveMode))
                .OfType<PowerSaveMode>()
                .Select(x => new SelectDisplayViewModel<PowerSaveMode>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            this.UserGroupUseType = Enum.GetValues(typeof(UserGroupUseType))
                .OfType<UserGroupUseType>()
                .Select(x => new SelectDisplayViewModel<UserGroupUseType>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });

            // Report types use an opt-out rule, the reverse of CanUserAssign: every member appears
            // unless it carries HiddenReportAttribute, so a member with no attributes is listed.
            this.ReportTypes = Enum.GetValues(typeof(ReportTypes))
                .OfType<ReportTypes>()
                .Where(a => !a.HasCustomAttribute<HiddenReportAttribute>())
                .Select(x => new SelectDisplayViewModel<ReportTypes>
                {
                    DisplayValue = this.Loc(x),
                    Value = x
                });
        }
    }
}
