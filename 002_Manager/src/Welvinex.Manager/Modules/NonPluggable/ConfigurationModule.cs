/*
 * Loads the module's whole configuration snapshot from the current service and stores each result
 * in fields shared across the partial class, with the two tax settings written straight onto
 * ViewModel.Taxes. The calls are awaited one after another, so the load takes as long as all of
 * them in sequence. Waiting lines and asset types fall back to empty collections if their calls
 * throw. Any other exception escapes the method and leaves IsGotConfig unset. Payment and SMS
 * providers become option-backed view models only when their metadata names an options type.
 */
using Welvinex;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;
using Manager.Services;
using Manager.ViewModels;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SharedLib;
using SharedLib.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Manager.Modules
{
    public partial class ConfigurationModule : ModuleBase
    {
        public async Task ConfigurationGetAsync()
        {
            // Reads CurrentService once into a local, so every call below goes through this same
            // instance for the whole load.
            var service = CurrentService;
            configRoot = await service.ConfigurationGetAsync();
            license = await service.SystemLicenseGetAsync();
            clientLanguages = await service.LanguagesGetAsync();
            skins = await service.SkinsGetAsync();
            pluginLibs = await service.PluginLibGetAsync();
            variables = await service.VariableGetAsync();
            tasks = await service.TaskGetAsync();
            // Client tasks are materialized into a list, while the other results are stored as the
            // service returns them.
            clientTasks = (await service.ClientTaskGetAsync()).ToList();
            mappings = await service.MappingGetAsync();
            userGroups = await service.UserGroupGetAsync();
            hostGroups = await service.HostGroupGetAsync();
            appCategories = await service.AppCategoryGetAsync();
            apps = await service.AppGetWithoutExeAsync();

            appGroups = await service.AppGroupGetAsync();
            securityProfiles = await service.SecurityProfileGetAsync();
            operators = await service.UserOperatorGetAsync(default(CancellationToken));
            hosts = await service.HostsGetAsync();
            hostLayoutGroups = await service.HostLayoutGroupGetAsync();
            monetaryUnits = await service.MonetaryUnitGetAsync();
            taxes = await service.TaxGetAsync();
            productGroups = await service.ProductGroupGetAsync();
            billProfiles = await service.BillProfileGetAsync();
            products = await service.ProductGetBasicAsync();
            attributes = await service.AttributeGetAsync();
            presetTime = await service.PresetTimeSaleGetAsync();
            presetMoney = await service.PresetTimeSaleMoneyGetAsync();
            icons = await service.IconGetAsync();
            registers = await service.RegisterGetAsync();
            // A failure here is traced and replaced with an empty sequence, so one failing call
            // does not abort the rest of the load.
            try
            {
                waitingLines = await service.WaitingLineGetAsync();
            }
            catch (Exception ex)
            {
                TraceException(ex);
                waitingLines = Enumerable.Empty<HostGroupWaitingLine>();
            }

            // Same fallback as waiting lines: a traced exception leaves an empty set, and loading
            // continues.
            try
            {
                assetTypes = await service.AssetTypeGetAsync();
            }
            catch (Exception ex)
            {
                TraceException(ex);
                assetTypes = new HashSet<AssetType>();
            }

            paymentMethods = await service.PaymentMethodGetAsync(default(CancellationToken));

            // Only HDMI video devices are requested, with a page limit of 1000000 so that one
            // request can return up to that many.
            var devices = await service.DeviceGetAsync(new DevicesFilter() { DeviceType = DeviceType.HdmiVideoDevice, Pagination = new ModelFilterPagination() { Limit = 1000000 } }, default(CancellationToken));
            // Select is lazy, so hdmiDevices holds a deferred projection over devices.Data and
            // re-runs the mapping each time it is enumerated.
            hdmiDevices = devices.Data.Select(a => new DeviceHdmi()
            {
                Id = a.Id,
                Name = a.Name,
                UniqueId = a.HdmiDevice.UniqueId,
            });
            // Passing default(Guid?) sends null for the id argument.
            var paymentProvidersMetadata = await service.PaymentProviderMetadataGetAsync(default(Guid?), default(CancellationToken));
            // A new list on every call means a reload replaces earlier providers instead of
            // appending to them.
            paymentProviders = new List<PaymentProviderViewModel>();
            foreach (var paymentProvider in paymentProvidersMetadata)
            {
                // Providers whose OptionsType is null or empty are skipped and get no view model.
                // For example, three metadata items with one empty type yield two entries.
                if (!string.IsNullOrEmpty(paymentProvider.OptionsType))
                {
                    // Makes one extra service round-trip per provider to read its stored option
                    // values.
                    var stov = await service.StoreOptionsReadAsync(paymentProvider.OptionsType, default(CancellationToken));
                    var ppwp = new PaymentProviderViewModel();
                    ppwp.PaymentProvider = paymentProvider;
                    var ppoVms = new List<PaymentProviderOptionViewModel>();
                    // Each stored value becomes an option view model through FromSource, and
                    // InitFrom then receives the complete list at once.
                    foreach (var item in stov.ValueStore)
                    {
                        var ppo = new PaymentProviderOptionViewModel();
                        ppo.FromSource(item);
                        ppoVms.Add(ppo);
                    }
                    ppwp.InitFrom(ppoVms);
                    paymentProviders.Add(ppwp);
                }
            }
            // Builds SMS providers the same way as payment providers: providers without an options
            // type are skipped, and each remaining one gets its own options read.
            var smsProvidersMetadata = await service.SmsProviderMetadataGetAsync(default(CancellationToken));
            smsProviders = new List<SmsProviderViewModel>();
            foreach (var smsProvider in smsProvidersMetadata)
            {
                if (!string.IsNullOrEmpty(smsProvider.OptionsType))
                {
                    var stov = await service.StoreOptionsReadAsync(smsProvider.OptionsType, default(CancellationToken));
                    var smsProviderViewModel = new SmsProviderViewModel();
                    smsProviderViewModel.SmsProvider = smsProvider;
                    var optionViewModels = new List<SmsProviderOptionViewModel>();
                    foreach (var item in stov.ValueStore)
                    {
                        var optionViewModel = new SmsProviderOptionViewModel();
                        optionViewModel.FromSource(item);
                        optionViewModels.Add(optionViewModel);
                    }
                    smsProviderViewModel.InitFrom(optionViewModels);
                    smsProviders.Add(smsProviderViewModel);
                }
            }

            #region Business & Settings

            // Settings are read by key and group name. The nullable TimeSpan types let an unset
            // business day start or end come back as null.
            firstDayOfWeek = await service.SettingGetAsync<DayOfWeek>("BUSINESS_START_WEEK_DAY", "BUSINESS");
            businessDayStart = await service.SettingGetAsync<TimeSpan?>("BUSINESS_DAY_START", "BUSINESS");
            businessDayEnd = await service.SettingGetAsync<TimeSpan?>("BUSINESS_DAY_END", "BUSINESS");
            businessName = await service.SettingGetAsync<string>("BUSINESS_NAME", "BUSINESS");
            businessEmail = await service.SettingGetAsync<string>("BUSINESS_EMAIL", "BUSINESS");
            businessWebSite = await service.SettingGetAsync<string>("BUSINESS_WEB_SITE", "BUSINESS");

            // These tax values go straight onto the view model rather than into fields.
            ViewModel.Taxes.SelectedVatRate = await service.SettingGetAsync<VatRates?>("DEPOSIT_VAT_RATE", "TAX");
            ViewModel.Taxes.SelectedAdvancePaymentType = await service.SettingGetAsync<AdvancePaymentTypes?>("DEPOIST_ADVANCE_PAYMENT_TYPE", "TAX");

            #endregion Business And Settings

            #region User Agreements

            // Fetches user agreements with a 1000000 page limit and copies each one into a view
            // model. ToList makes the mapping run once, here.
            var ua = await service.UserAgreementGetAsync(filter: new UserAgreementsFilter() { Pagination = new ModelFilterPagination() { Limit = 1000000 } }, cancellation: default(CancellationToken));
            userAgreements = ua
                .Data
                .Select(a => new UserAgreementViewModel()
                {
                    Id = a.Id,
                    Name = a.Name,
                    Agreement = a.Agreement,
                    IsEnabled = a.IsEnabled,
                    IgnoreState = a.IgnoreState,
                    IsRejectable = a.IsRejectable,
                    DisplayOrder = a.DisplayOrder,
                }).ToList();

            #endregion User Agreements

            #region Assistance Request Types

            // IsDeleted = false in the filter excludes deleted request types from the request.
            var art = await service.AssistanceRequestTypesGetAsync(filter: new AssistanceRequestTypeFilter() { Pagination = new ModelFilterPagination() { Limit = 1000000 }, IsDeleted = false }, cancellation: default(CancellationToken));
            assistanceRequestTypes = art
                .Data
                .Select(a => new AssistanceRequestTypeViewModel()
                {
                    Id = a.Id,
                    Title = a.Title,
                    DisplayOrder = a.DisplayOrder,
                    IsDeleted = a.IsDeleted,
                }).ToList();

            #endregion Assistance Request Types

            // This is reached only when every unguarded call above has completed, so a true value
            // means a full load finished.
            IsGotConfig = true;
        }
    }
}
