/*
 * Discards unsaved edits in the configuration editor and rebuilds it from entity lists already
 * held in this class's fields. The method does nothing until IsGotConfig is true. When it runs, it
 * first rebuilds every shared lookup list in EntityLocator, whatever the section. For the
 * ManagerConfiguration section it also restores the business settings and user agreements. It then
 * calls ResetModifications on the view model and each child model. Last, an if/else chain rebuilds
 * the collections of the requested section only; any section the chain does not match falls
 * through to languages, license and configRoot.
 */
using Welvinex.DAL.Entities;
using Manager.ViewModels;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Manager.Modules
{
    using App = Welvinex.DAL.Entities.App;

    public partial class ConfigurationModule: ModuleBase
    {
        /// <summary>
        /// The section argument only decides which editor collection is rebuilt at the end. Lookup
        /// lists and modification resets happen for every section, in that order.
        /// </summary>
        private void ResetConfiguration(ConfigurationSection section)
        {
            // A reset requested before IsGotConfig is set leaves both EntityLocator and ViewModel
            // untouched.
            if (!IsGotConfig)
            {
                return;
            }

            // Each lookup gets a new ObservableCollection on every reset, so editors in any
            // section see the current entity lists. Lookups built with a third type argument also
            // carry the entity itself next to its Id and display text.
            EntityLocator.UserGroups = new ObservableCollection<SelectDisplayViewModel<int, string, UserGroup>>(userGroups.Select(x => new SelectDisplayViewModel<int, string, UserGroup>(x.Id, x.Name, x)));
            EntityLocator.AppGroups = new ObservableCollection<SelectDisplayViewModel<int>>(appGroups.Select(x => new SelectDisplayViewModel<int>(x.Id, x.Name)));
            EntityLocator.SecurityProfiles = new ObservableCollection<SelectDisplayViewModel<int>>(securityProfiles.Select(x => new SelectDisplayViewModel<int>(x.Id, x.Name)));
            EntityLocator.BillingProfiles = new ObservableCollection<SelectDisplayViewModel<int>>(billProfiles.Select(x => new SelectDisplayViewModel<int>(x.Id, x.Name)));
            EntityLocator.AppCategories = new ObservableCollection<SelectDisplayViewModel<int, string, AppCategory>>(appCategories.Select(x => new SelectDisplayViewModel<int, string, AppCategory>(x.Id, x.Name, x)));
            // Apps use Title as their display text, not Name.
            EntityLocator.Apps = new ObservableCollection<SelectDisplayViewModel<int, string, App>>(apps.Select(x => new SelectDisplayViewModel<int, string, App>(x.Id, x.Title, x)));
            // Skins are plain strings, so the same string is both the key and the display text.
            EntityLocator.Skins = new ObservableCollection<SelectDisplayViewModel<string>>(skins.Select(x => new SelectDisplayViewModel<string>(x, x)));
            EntityLocator.Taxes = new ObservableCollection<SelectDisplayViewModel<int, string, Tax>>(taxes.Select(x => new SelectDisplayViewModel<int, string, Tax>(x.Id, x.Name, x)));
            EntityLocator.ProductGroups = new ObservableCollection<SelectDisplayViewModel<int>>(productGroups.Select(x => new SelectDisplayViewModel<int>(x.Id, x.Name)));
            EntityLocator.Products = new ObservableCollection<SelectDisplayViewModel<int, string, ProductBase>>(products.Select(x => new SelectDisplayViewModel<int, string, ProductBase>(x.Id, x.Name, x)));
            EntityLocator.HostGroups = new ObservableCollection<SelectDisplayViewModel<int>>(hostGroups.Select(x => new SelectDisplayViewModel<int>(x.Id, x.Name)));
            EntityLocator.Hosts = new ObservableCollection<SelectDisplayViewModel<int, string, Host>>(hosts.Select(x => new SelectDisplayViewModel<int, string, Host>(x.Id, x.Name, x)));
            // Icons must be rebuilt before the Hosts branch below, because that branch resolves
            // each host's Icon by searching EntityLocator.Icons. Moving this later would bind
            // hosts to the previous icon list.
            EntityLocator.Icons = new ObservableCollection<IconViewModel>(icons.Select(x => new IconViewModel(x)).ToList());
            // A device with a null or empty Name is shown by its UniqueId in brackets. For
            // example, an unnamed device with UniqueId "ABC" is listed as "[ABC]".
            EntityLocator.HdmiDevices = new ObservableCollection<SelectDisplayViewModel<int>>(hdmiDevices.Select(x => new SelectDisplayViewModel<int>(x.Id, string.IsNullOrEmpty(x.Name) ? "[" + x.UniqueId + "]" : x.Name)));
            EntityLocator.FirstDayOfWeek = firstDayOfWeek;

            // Business hours, week start, contact details and user agreements are copied back only
            // for this section. Other sections leave these view model fields as they are.
            if (section == ConfigurationSection.ManagerConfiguration)
            {
                ViewModel.BusinessDayStart = businessDayStart;
                ViewModel.BusinessDayEnd = businessDayEnd;
                ViewModel.FirstDayOfWeek = firstDayOfWeek;
                ViewModel.BusinessName = businessName;
                ViewModel.BusinessEmail = businessEmail;
                ViewModel.BusinessWebSite = businessWebSite;

                // Agreements are sorted by DisplayOrder, so the editor lists them in their stored
                // order.
                var userAgreements = this.userAgreements.OrderBy(x => x.DisplayOrder).Select(x => new UserAgreementViewModel(x));

                ViewModel.UserAgreements.InitFrom(userAgreements);
            }

            ViewModel.ResetModifications();
            // ToList is needed because ForEach is defined on List<T>, not on the ChildModels
            // sequence.
            ViewModel.ChildModels.ToList().ForEach(x => x.ResetModifications());

            if (section == ConfigurationSection.Hosts)
            {
                // Each host is matched by its runtime type, and HostEndpoint is tested before
                // HostComputer. Every match gets a fresh proxy from the composition container,
                // which FromSource then fills.
                var hostsCollection = hosts.Select<Host, IHostViewModel>(host =>
                    {
                        var hostEndpoint = host as HostEndpoint;

                        if (hostEndpoint != null)
                        {
                            var model = GetExportedValue<HostEndpointEditViewModelProxy>();

                            model.FromSource(hostEndpoint);

                            // The icon is found by matching IconId in the lookup rebuilt above.
                            // SingleOrDefault gives null when no icon has that Id and throws when
                            // two icons share it. A null IconId also leaves Icon null.
                            model.Icon = model.IconId.HasValue ? EntityLocator.Icons.Where(icon => icon.Id == model.IconId.Value).SingleOrDefault() : null;

                            return model;
                        }

                        var hostComputer = host as HostComputer;

                        if (hostComputer != null)
                        {
                            var model = GetExportedValue<HostComputerEditViewModelProxy>();

                            model.FromSource(hostComputer);

                            model.Icon = model.IconId.HasValue ? EntityLocator.Icons.Where(icon => icon.Id == model.IconId.Value).SingleOrDefault() : null;

                            return model;
                        }

                        // A host that is neither type yields null, and the Where below drops it
                        // from the list.
                        return null;
                    }).Where(result => result != null);

                ViewModel.Hosts.InitFrom(hostsCollection);
            }
            else if (section == ConfigurationSection.Variables)
            {
                // Select is deferred, so each VariableViewModel is created and filled only when
                // InitFrom enumerates the sequence. The sections below that use this pattern
                // behave the same way.
                var variableCollection = variables.Select(entity =>
                    {
                        var item = CompositionService.GetExportedValue<VariableViewModel>();

                        item.FromSource(entity);

                        return item;
                    });

                ViewModel.Environment.InitFrom(variableCollection);
            }
            else if (section == ConfigurationSection.HostPluginLibraries)
            {
                var pluginLibraryCollection = pluginLibs.Select(x =>
                {
                    var item = CompositionService.GetExportedValue<PluginLibViewModel>();

                    item.FromSource(x);

                    return item;
                });

                ViewModel.PluginLib.InitFrom(pluginLibraryCollection);
            }
            else if (section == ConfigurationSection.MonetaryUnits)
            {
                var monetaryUnitCollection = monetaryUnits.Select(entity =>
                {
                    var item = CompositionService.GetExportedValue<MonetaryUnitViewModel>();

                    item.FromSource(entity);

                    return item;
                });

                ViewModel.MonetaryUnits.InitFrom(monetaryUnitCollection);
            }
            else if (section == ConfigurationSection.Taxes)
            {
                var taxesCollection = taxes.Select(entity =>
                {
                    var item = CompositionService.GetExportedValue<TaxViewModel>();

                    item.FromSource(entity);

                    return item;
                });

                ViewModel.Taxes.InitFrom(taxesCollection);
            }
            else if (section == ConfigurationSection.Tasks)
            {
                // Task proxies are built first, so each client task below can be linked to the
                // proxy of the task it refers to.
                ViewModel.Task.InitFrom(tasks.Select(x => new TaskBaseEditViewModelProxy(x)));

                // Proxies are keyed by task Id, and ToDictionary throws if two tasks share an Id.
                // For example, a client task with TaskBaseId 5 gets the proxy of task 5 as its
                // Proxy. Two client tasks that refer to task 5 therefore share one proxy object.
                var proxies = ViewModel.Task.Items.ToDictionary(x => x.Id, y => y);

                // Client tasks are split by Activation into four lists. A task whose Activation is
                // none of these four values appears in no list.
                var loginTasks = clientTasks.Where(x => x.Activation == ClientTaskActivationType.Login);
                var logoutTasks = clientTasks.Where(x => x.Activation == ClientTaskActivationType.Logout);
                var startupTasks = clientTasks.Where(x => x.Activation == ClientTaskActivationType.Startup);
                var shutdownTasks = clientTasks.Where(x => x.Activation == ClientTaskActivationType.Shutdown);

                // The indexer throws KeyNotFoundException if a client task refers to a TaskBaseId
                // that has no entry in tasks.
                ViewModel.Task.Login.InitFrom(loginTasks.Select(x => new ClientTaskEditViewModelProxy(x) { Proxy = proxies[x.TaskBaseId] }));
                ViewModel.Task.Logout.InitFrom(logoutTasks.Select(x => new ClientTaskEditViewModelProxy(x) { Proxy = proxies[x.TaskBaseId] }));
                ViewModel.Task.Startup.InitFrom(startupTasks.Select(x => new ClientTaskEditViewModelProxy(x) { Proxy = proxies[x.TaskBaseId] }));
                ViewModel.Task.Shutdown.InitFrom(shutdownTasks.Select(x => new ClientTaskEditViewModelProxy(x) { Proxy = proxies[x.TaskBaseId] }));
            }
            else if (section == ConfigurationSection.Mappings)
            {
                ViewModel.Mapping.InitFrom(mappings.Select(x => new MappingEditViewModelProxy(x)).ToList());
            }
            else if (section == ConfigurationSection.UserGroups)
            {
                // UserGroup is the only section here whose collection gets Reset before InitFrom.
                ViewModel.UserGroup.Reset();
                ViewModel.UserGroup.InitFrom(userGroups.Select(x => new UserGroupEditViewModelProxy(x)));
            }
            else if (section == ConfigurationSection.HostGroups)
            {
                ViewModel.HostGroup.InitFrom(hostGroups.Select(x => new HostGroupEditViewModelProxy(x)));
            }
            else if (section == ConfigurationSection.SecurityProfiles)
            {
                ViewModel.SecurityProfile.InitFrom(securityProfiles.Select(x => new SecurityProfileEditViewModelProxy(x)).ToList());
            }
            else if (section == ConfigurationSection.AppGroups)
            {
                ViewModel.AppGroup.InitFrom(appGroups.Select(x => new AppGroupEditViewModelProxy(x)));
            }
            else if (section == ConfigurationSection.Operators)
            {
                ViewModel.Operator.InitFrom(operators.Select(x => new UserOperatorViewModelProxy(x)));
            }
            else if (section == ConfigurationSection.Layouts)
            {
                // Layout groups are sorted by DisplayOrder before their proxies are built.
                var layoutGroupCollection = hostLayoutGroups.OrderBy(x => x.DisplayOrder).Select(entity =>
                {
                    var item = CompositionService.GetExportedValue<HostLayoutGroupViewModelProxy>();

                    item.FromSource(entity);

                    return item;
                });

                ViewModel.LayoutGroups.InitFrom(layoutGroupCollection);
            }
            else if (section == ConfigurationSection.BillingProfiles)
            {
                var billProfilesCollection = billProfiles.Select(entity =>
                {
                    var item = CompositionService.GetExportedValue<BillProfileViewModel>();

                    item.FromSource(entity);

                    return item;
                });

                ViewModel.BillingProfiles.InitFrom(billProfilesCollection);
            }
            else if (section == ConfigurationSection.Products)
            {
                // Products are mapped in their stored order, and each proxy gets HasFullEntity set
                // to false after FromSource.
                var productsCollection = products.Select(x =>
                {
                    var vm = ImportComposer.Container.GetExportedValue<ProductEditProxyViewModel>();

                    vm.FromSource(x);
                    vm.HasFullEntity = false;

                    return vm;
                });

                ViewModel.Products.InitFrom(productsCollection);
            }
            else if (section == ConfigurationSection.ProductGroups)
            {
                // This section fills two lists: the groups, and a second set of product proxies
                // for GroupProducts. Both are sorted by DisplayOrder. These proxies are separate
                // instances from those built in the Products section.
                var productGroupsCollection = productGroups.OrderBy(x => x.DisplayOrder).Select(x =>
                                {
                                    var vm = ImportComposer.Container.GetExportedValue<ProductGroupViewModel>();

                                    vm.FromSource(x);

                                    return vm;
                                });

                ViewModel.ProductGroups.InitFrom(productGroupsCollection);

                var productsGroupCollection = products.OrderBy(x => x.DisplayOrder).Select(x =>
                                {
                                    var vm = ImportComposer.Container.GetExportedValue<ProductEditProxyViewModel>();

                                    vm.FromSource(x);
                                    vm.HasFullEntity = false;

                                    return vm;
                                });

                ViewModel.ProductGroups.GroupProducts.InitFrom(productsGroupCollection);
            }
            else if (section == ConfigurationSection.ProductAttribute)
            {
                var attributesCollection = attributes.Select(x => new AttributeViewModel(x));

                ViewModel.Attributes.InitFrom(attributesCollection);
            }
            else if (section == ConfigurationSection.PresetTimeSale)
            {
                // Time and money presets are each sorted by their own DisplayOrder.
                ViewModel.Presets.Time.InitFrom(presetTime.OrderBy(x => x.DisplayOrder).Select(x => new PresetTimeSaleViewModel(x)));
                ViewModel.Presets.Money.InitFrom(presetMoney.OrderBy(x => x.DisplayOrder).Select(x => new PresetTimeSaleMoneyViewModel(x)));

                // PresetTimeSale, PaymentMethods, SMSProviders and the fallback branch are the
                // branches that pass configRoot back through SetConfiguration.
                ViewModel.SetConfiguration(configRoot);
            }
            else if (section == ConfigurationSection.TimePriority)
            {
                // Only ProductTime items that are not deleted are listed, sorted by UseOrder. For
                // example, products with UseOrder 2 and 1 are shown as the one with 1, then the
                // one with 2.
                var productPriorityCollection = products.OfType<ProductTime>().Where(x => !x.IsDeleted).OrderBy(x => x.UseOrder).Select(x => new ProductPriorityModel() { ProductId = x.Id, ProductName = x.Name, UseOrder = x.UseOrder });

                ViewModel.Priority.InitFrom(productPriorityCollection);
            }
            else if (section == ConfigurationSection.PaymentMethods)
            {
                // Each payment method is copied into a new edit model field by field, in
                // DisplayOrder.
                ViewModel.PaymentMethods.InitFrom(paymentMethods.OrderBy(method => method.DisplayOrder).Select(method => new PaymentMethodEditViewModel() { Id = method.Id, Description = method.Description, DisplayOrder = method.DisplayOrder, Name = method.Name, IsEnabled = method.IsEnabled, IsManager = method.IsManager, IsClient = method.IsClient, IsDeleted = method.IsDeleted, IsPortal = method.IsPortal, Options = method.Options, PaymentProvider = method.PaymentProvider }));

                // Providers are copied into new provider and option models, so edits in the view
                // change the copies and not the objects in the paymentProviders field. Because of
                // this, a later reset can copy the original options again.
                var copiedChildModels = new List<PaymentProviderViewModel>();

                foreach (var pmViewModel in paymentProviders)
                {
                    var newModel = new PaymentProviderViewModel();

                    newModel.PaymentProvider = pmViewModel.PaymentProvider;

                    var copiedOptions = new List<PaymentProviderOptionViewModel>();

                    foreach (var option in pmViewModel.Items)
                    {
                        var newOption = new PaymentProviderOptionViewModel();

                        newOption.Key = option.Key;
                        newOption.Name = option.Name;
                        newOption.Value = option.Value;

                        copiedOptions.Add(newOption);
                    }

                    // Each provider copy receives its option copies in the same order as the
                    // source Items.
                    newModel.InitFrom(copiedOptions);

                    copiedChildModels.Add(newModel);
                }

                ViewModel.PaymentMethods.PaymentProviders.InitFrom(copiedChildModels);

                ViewModel.SetConfiguration(configRoot);
            }
            else if (section == ConfigurationSection.Registers)
            {
                ViewModel.Registers.InitFrom(registers.Select(x => new RegisterViewModel(x)));
            }
            else if (section == ConfigurationSection.AssetTypes)
            {
                ViewModel.AssetTypes.InitFrom(assetTypes.Select(x => new AssetTypeEditProxyViewModel(x)));
            }
            else if (section == ConfigurationSection.WaitingLines)
            {
                // One waiting line entry is built per host group, not per stored waiting line. A
                // host group with no matching waiting line keeps only its Id and Name.
                var viewModels = hostGroups.Select(HG => new WaitingLineEditViewModel
                {
                    Id = HG.Id,
                    Name = HG.Name
                }).ToList();

                // Waiting lines are keyed by Id, and ToDictionary throws on a duplicate Id. A
                // waiting line whose Id matches no host group is not shown.
                var sources = waitingLines.ToDictionary(WL => WL.Id, WL => WL);

                foreach (var viewModel in viewModels)
                {
                    if (sources.TryGetValue(viewModel.Id, out var source))
                    {
                        viewModel.FromSource(source);
                    }
                }

                ViewModel.WaitingLines.InitFrom(viewModels);

                // Priorities list every user group sorted by WaitingLinePriority. That value also
                // becomes the DisplayOrder of each entry.
                var items = userGroups.OrderBy(UG => UG.WaitingLinePriority).Select(UG => new WaitingLinePriorityViewModel
                {
                    UserGroupId = UG.Id,
                    DisplayOrder = UG.WaitingLinePriority,
                    Name = UG.Name
                });

                ViewModel.WaitingLines.Priorities.InitFrom(items);
            }
            else if (section == ConfigurationSection.HdmiDevices)
            {
                ViewModel.HdmiDevices.InitFrom(hdmiDevices.Select(x => new HdmiDeviceEditViewModelProxy(x)));
            }
            else if (section == ConfigurationSection.Asisstance)
            {
                // Request types are sorted by DisplayOrder, and each is passed through ToSource
                // before InitFrom.
                var types = assistanceRequestTypes.OrderBy(x => x.DisplayOrder).Select(x => x.ToSource());

                ViewModel.AssistanceRequestTypes.InitFrom(types);
            }
            else if (section == ConfigurationSection.SMSProviders)
            {
                // SMS providers are copied the same way as payment providers, with AllowedValues
                // copied on each option as well.
                var copiedChildModels = new List<SmsProviderViewModel>();

                foreach (var pmViewModel in smsProviders)
                {
                    var newModel = new SmsProviderViewModel { SmsProvider = pmViewModel.SmsProvider };
                    var copiedOptions = new List<SmsProviderOptionViewModel>();

                    foreach (var option in pmViewModel.Items)
                    {
                        var newOption = new SmsProviderOptionViewModel
                        {
                            Key = option.Key,
                            Name = option.Name,
                            Value = option.Value,
                            AllowedValues = option.AllowedValues
                        };

                        copiedOptions.Add(newOption);
                    }

                    newModel.InitFrom(copiedOptions);

                    copiedChildModels.Add(newModel);
                }

                ViewModel.SMSGateWayProviders.InitFrom(copiedChildModels);

                ViewModel.SetConfiguration(configRoot);
            }
            else
            {
                // Any section not matched above ends here. Each language code is mapped to its
                // native name, for example "de-DE" to "Deutsch (Deutschland)".
                var cultures = new Dictionary<string, string>();

                foreach (var lang in clientLanguages)
                {
                    // The CultureInfo constructor throws CultureNotFoundException for an unknown
                    // culture name. The Add below throws ArgumentException if a code appears twice
                    // in clientLanguages.
                    var ci = new CultureInfo(lang);

                    cultures.Add(lang, ci.NativeName);
                }

                ViewModel.ClientLanguages = cultures;

                ViewModel.License = license;

                ViewModel.SetConfiguration(configRoot);
            }
        }
    }
}
