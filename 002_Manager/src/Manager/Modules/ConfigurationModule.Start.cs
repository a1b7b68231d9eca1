using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using MahApps.Metro.Controls;
using Manager.Services;
using Manager.ViewModels;
using ServerService;
using SharedLib.Configuration;
using SkinInterfaces;
using Welvinex.DAL.Entities;

namespace Manager.Modules
{
    /// <summary>
    /// The configuration of the server and of the entities it holds, shown in a flyout opened from the main menu: each
    /// section shows its editor, the save button sends the changed sections.
    /// </summary>
    [Export]
    public partial class ConfigurationModule : ModuleBase
    {
        #region Fields

        private Flyout flyout;
        private Dictionary<ConfigurationSection, (string Header, object View)> sectionViews;

        private ConfigurationRoot configRoot;
        private ILicenseV2 license;
        private IEnumerable<string> clientLanguages;
        private IEnumerable<string> skins;
        private IEnumerable<PluginLibrary> pluginLibs;
        private IEnumerable<Variable> variables;
        private IEnumerable<TaskBase> tasks;
        private List<ClientTask> clientTasks;
        private IEnumerable<Mapping> mappings;
        private IEnumerable<UserGroup> userGroups;
        private IEnumerable<HostGroup> hostGroups;
        private IEnumerable<AppCategory> appCategories;
        private IEnumerable<Welvinex.DAL.Entities.App> apps;
        private IEnumerable<AppGroup> appGroups;
        private IEnumerable<SecurityProfile> securityProfiles;
        private IEnumerable<UserOperator> operators;
        private IEnumerable<Host> hosts;
        private IEnumerable<HostLayoutGroup> hostLayoutGroups;
        private IEnumerable<MonetaryUnit> monetaryUnits;
        private IEnumerable<Tax> taxes;
        private IEnumerable<ProductGroup> productGroups;
        private IEnumerable<BillProfile> billProfiles;
        private IEnumerable<ProductBase> products;
        private IEnumerable<Welvinex.DAL.Entities.Attribute> attributes;
        private IEnumerable<PresetTimeSale> presetTime;
        private IEnumerable<PresetTimeSaleMoney> presetMoney;
        private IEnumerable<Icon> icons;
        private IEnumerable<Register> registers;
        private IEnumerable<HostGroupWaitingLine> waitingLines;
        private IEnumerable<AssetType> assetTypes;
        private IEnumerable<PaymentMethod> paymentMethods;
        private IEnumerable<DeviceHdmi> hdmiDevices;
        private List<PaymentProviderViewModel> paymentProviders;
        private List<SmsProviderViewModel> smsProviders;
        private DayOfWeek firstDayOfWeek;
        private TimeSpan? businessDayStart;
        private TimeSpan? businessDayEnd;
        private string businessName;
        private string businessEmail;
        private string businessWebSite;
        private IEnumerable<UserAgreementViewModel> userAgreements;
        private IEnumerable<AssistanceRequestTypeViewModel> assistanceRequestTypes;

        #endregion

        #region Imports

        [Import]
        private ConfigurationViewModel ViewModel { get; set; }

        [Import]
        private IEntityDependencyLocator EntityLocator { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value that indicates whether the configuration was loaded.
        /// </summary>
        private bool IsGotConfig { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Loads the configuration from the server and opens its flyout on the section shown last.
        /// </summary>
        public async Task Start()
        {
            if (flyout == null)
            {
                flyout = MainModule.RegisterFlyout();
                flyout.Header = LocUpper("CONFIGURATION");
                flyout.DataContext = ViewModel;
                flyout.Content = ViewModel.View;

                ViewModel.AcceptCommand = new SimpleCommand<object, object>(x => ViewModel.IsValid, x => OnSaveButtonClick());
                ViewModel.CancelCommand = new SimpleCommand<object, object>(x => ResetConfiguration(ViewModel.CurrentSection));
                // The server offers no operation that resets the users' agreement states.
                ViewModel.ResetUserAgreementStatesCommand = new SimpleCommand<object, object>(x => false, x => { });

                sectionViews = new Dictionary<ConfigurationSection, (string Header, object View)>
                {
                    { ConfigurationSection.General, ("CFG_SECTION_GENERAL", ViewModel) },
                    { ConfigurationSection.ManagerConfiguration, ("CFG_SECTION_BUSINESS", ViewModel.UserAgreements) },
                    { ConfigurationSection.SMSProviders, ("HEADER_SMS_GATEWAY_SETTINGS", ViewModel.SMSGateWayProviders) },
                    { ConfigurationSection.Hosts, ("CFG_SECTION_HOSTS", ViewModel.Hosts.View) },
                    { ConfigurationSection.HostGroups, ("CFG_SECTION_HOST_GROUPS", ViewModel.HostGroup.View) },
                    { ConfigurationSection.Layouts, ("HEADER_HOST_LAYOUT_GROUPS", ViewModel.LayoutGroups.View) },
                    { ConfigurationSection.HdmiDevices, ("CFG_SECTION_HDMI_DEVICES", ViewModel.HdmiDevices.View) },
                    { ConfigurationSection.WaitingLines, ("CFG_SECTION_WAITING_LINES", ViewModel.WaitingLines) },
                    { ConfigurationSection.UserGroups, ("CFG_SECTION_USER_GROUPS", ViewModel.UserGroup.View) },
                    { ConfigurationSection.Operators, ("CFG_SECTION_OPERATORS", ViewModel.Operator.View) },
                    { ConfigurationSection.SecurityProfiles, ("CFG_SECTION_SECURITY_PROFILES", ViewModel.SecurityProfile.View) },
                    { ConfigurationSection.AppGroups, ("CFG_SECTION_APP_GROUPS", ViewModel.AppGroup.View) },
                    { ConfigurationSection.Mappings, ("HEADER_FILE_SYSTEM_MAPPINGS_SETTINGS", ViewModel.Mapping) },
                    { ConfigurationSection.Tasks, ("CFG_SECTION_TASKS", ViewModel.Task.View) },
                    { ConfigurationSection.Variables, ("CFG_SECTION_VARIABLES", ViewModel.Environment.View) },
                    { ConfigurationSection.HostPluginLibraries, ("CFG_SECTION_PLUGINS", ViewModel.PluginLib.View) },
                    { ConfigurationSection.AssetTypes, ("CFG_SECTION_ASSETS", ViewModel.AssetTypes.View) },
                    { ConfigurationSection.Asisstance, ("CFG_SECTION_ASSISTANCE_REQUEST_TYPES", ViewModel.AssistanceRequestTypes.View) },
                    { ConfigurationSection.MonetaryUnits, ("CFG_SECTION_MONETARY_UNITS", ViewModel.MonetaryUnits.View) },
                    { ConfigurationSection.Taxes, ("CFG_SECTION_TAX", ViewModel.Taxes.View) },
                    { ConfigurationSection.BillingProfiles, ("CFG_SECTION_BILLING_PROFILES", ViewModel.BillingProfiles.View) },
                    { ConfigurationSection.Products, ("CFG_SECTION_PRODUCTS", ViewModel.Products.View) },
                    { ConfigurationSection.ProductGroups, ("CFG_SECTION_PRODUCT_GROUPS", ViewModel.ProductGroups.View) },
                    { ConfigurationSection.ProductAttribute, ("CFG_SECTION_ATTRIBUTES", ViewModel.Attributes.View) },
                    { ConfigurationSection.PresetTimeSale, ("CFG_SECTION_PRESETS", ViewModel.Presets.View) },
                    { ConfigurationSection.TimePriority, ("CFG_SECTION_PRIORITY", ViewModel.Priority.View) },
                    { ConfigurationSection.PaymentMethods, ("CFG_SECTION_PAYMENT_METHODS", ViewModel.PaymentMethods.View) },
                    { ConfigurationSection.Registers, ("CFG_SECTION_REGISTERS", ViewModel.Registers.View) },
                };
                ViewModel.SetItemSource(sectionViews.Select(x => new SectionSeletionViewModel(Loc(x.Value.Header), x.Key)).ToList());
                ViewModel.SelectedChanged += (sender, e) =>
                {
                    if (e.Current != null)
                    {
                        ViewModel.CurrentSection = e.Current.Section;
                        ResetConfiguration(e.Current.Section);
                        ViewModel.CurrentView = sectionViews[e.Current.Section].View;
                    }
                };
            }

            var busyManager = await MessageService.ShowGettingConfigurationAsync();
            busyManager.SetIndeterminate();
            try
            {
                await ConfigurationGetAsync();
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
                return;
            }
            finally
            {
                await busyManager.CloseAsync();
            }

            ResetConfiguration(ConfigurationSection.General);
            if (ViewModel.SelectedItem == null)
                ViewModel.SelectFirstOrDefault();
            else
                ResetConfiguration(ViewModel.CurrentSection);

            flyout.IsOpen = true;
        }

        #endregion
    }
}
