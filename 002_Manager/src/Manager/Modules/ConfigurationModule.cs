/*
 * Saves every edited section of the configuration screen to the server in one click handler, then
 * brings the module's cached copies of each section in line with what was sent. The handler takes
 * the current service, shows a busy indicator and walks a fixed sequence of sections; each section
 * does work only when its view model reports modifications. Most sections follow one pattern:
 * collect the added, modified-but-not-added and removed items, send each one through its own
 * service call, copy server-assigned ids back into the view models, clear the modification flags
 * and rebuild the cached list from the view model items. Any exception stops the walk and is shown
 * to the user, and the busy indicator is closed on every path.
 */
using Welvinex;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;
using Manager.Services;
using Manager.ViewModels;
using Microsoft.Extensions.Options;
using Microsoft.VisualStudio.Threading;
using SharedLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.Modules
{
    public partial class ConfigurationModule : ModuleBase
    {
        #region Methods

        #region Protected

        /// <summary>
        /// Click handler for the save button. Sections are saved one after another in the order
        /// written, and each await finishes before the next call starts. Later sections can
        /// therefore rely on ids and caches that earlier sections have already refreshed. For
        /// example, the product group ordering block reads this.products, which the products block
        /// may have replaced just before it.
        /// </summary>
        protected async void OnSaveButtonClick()
        {
            // The service is read once into a local, so every call below goes to the same service
            // instance even if CurrentService changes during the awaits.
            var service = this.CurrentService;
            // With no current service the method returns before the busy indicator is created, so
            // nothing needs closing.
            if (service == null)
                return;

            // The busy manager is obtained outside the try block so that the finally clause can
            // always close it, including after an exception has been caught and shown.
            var busyManager = await this.MessageService.ShowSettingConfigurationAsync();
            // No step count or progress fraction is reported anywhere in this method; the
            // indicator only shows that work is going on.
            busyManager.SetIndeterminate();

            try
            {
                // The current section affects only the user agreement and business settings block
                // below. The configuration root and every later section are saved whichever
                // section is on screen.
                var currentSection = this.ViewModel.CurrentSection;

                #region - UserAgreements -

                // Agreements and business settings are saved only while the operation policy
                // section is current. When another section is shown, their pending changes are
                // left as they are.
                if (currentSection == ConfigurationSection.OperationPolicy)
                {
                    if (this.ViewModel.UserAgreements.HasModifications)
                    {
                        var controller = this.ViewModel.UserAgreements;
                        // The three sets are taken before any call is made. Each set is then sent
                        // in its own loop: creates first, then updates, then deletes.
                        var addedItems = controller.GetAdded();
                        var modifiedItemsNonAdded = controller.GetModifiedNonAdded();
                        var removedItems = controller.GetRemoved();

                        #region - Add -

                        {
                            // Each new agreement is copied field by field into a create model. The
                            // id returned by the server is then written back to the view model, so
                            // later updates, deletes and the cache rebuilt below carry the real
                            // id.
                            var enumerator = addedItems.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var agreement = enumerator.Current;

                                var result = await service.UserAgreementCreateAsync
                                    (
                                        new Welvinex.Web.Api.Models.UserAgreementModelCreate()
                                        {
                                            Name = agreement.Name,
                                            Agreement = agreement.Agreement,
                                            IsEnabled = agreement.IsEnabled,
                                            IgnoreState = agreement.IgnoreState,
                                            IsRejectable = agreement.IsRejectable,
                                            DisplayOrder = agreement.DisplayOrder,
                                        }
                                    );

                                // Without this assignment the agreement would keep its unsaved id.
                                // The next edit would then send an update for an id the server
                                // does not know.
                                agreement.Id = result.Id;
                            }
                        }

                        #endregion

                        #region - Update -

                        {
                            // Updates send the whole agreement, id included, rather than only the
                            // changed fields.
                            var enumerator = modifiedItemsNonAdded.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var agreement = enumerator.Current;

                                await service.UserAgreementUpdateAsync
                                     (
                                         new Welvinex.Web.Api.Models.UserAgreementModelUpdate()
                                         {
                                             Id = agreement.Id,
                                             Name = agreement.Name,
                                             Agreement = agreement.Agreement,
                                             IsEnabled = agreement.IsEnabled,
                                             IgnoreState = agreement.IgnoreState,
                                             IsRejectable = agreement.IsRejectable,
                                             DisplayOrder = agreement.DisplayOrder,
                                         }
                                     );
                            }
                        }

                        #endregion

                        #region - Remove -

                        {
                            // Removed agreements are deleted by id alone; nothing else about them
                            // is sent.
                            var enumerator = removedItems.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var agreement = enumerator.Current;

                                await service.UserAgreementDeleteAsync(agreement.Id);
                            }
                        }

                        #endregion

                        // Flags are cleared only after all three loops have finished. If a call
                        // throws first, the agreements keep their pending state.
                        controller.ResetModifications();
                        // The cache is rebuilt from the controller's current items after the
                        // reset, so it reflects the ids assigned in the create loop.
                        this.userAgreements = controller.Items.Select(x => x.ToSource()).ToList();
                    }

                    // The six business settings are always written together whenever the view
                    // model reports modifications, even if only one of them changed. Each is
                    // stored under the business group with its own key.
                    if (this.ViewModel.HasModifications)
                    {
                        await service.SettingSetAsync(Setting.VariableKeys.BUSINESS_START_WEEK_DAY, this.ViewModel.FirstDayOfWeek.ToString(), Setting.VariableGroups.BUSINESS);
                        // The null-conditional operator means an unset business day start is sent
                        // as a null value rather than as text. The business day end on the next
                        // line works the same way.
                        await service.SettingSetAsync(Setting.VariableKeys.BUSINESS_DAY_START, this.ViewModel.BusinessDayStart?.ToString(), Setting.VariableGroups.BUSINESS);
                        await service.SettingSetAsync(Setting.VariableKeys.BUSINESS_DAY_END, this.ViewModel.BusinessDayEnd?.ToString(), Setting.VariableGroups.BUSINESS);
                        await service.SettingSetAsync(Setting.VariableKeys.BUSINESS_NAME, this.ViewModel.BusinessName, Setting.VariableGroups.BUSINESS);
                        await service.SettingSetAsync(Setting.VariableKeys.BUSINESS_EMAIL, this.ViewModel.BusinessEmail, Setting.VariableGroups.BUSINESS);
                        await service.SettingSetAsync(Setting.VariableKeys.BUSINESS_WEB_SITE, this.ViewModel.BusinessWebSite, Setting.VariableGroups.BUSINESS);

                        // The cached business fields are set from the view model only after all
                        // six writes have returned. A failure partway through leaves the cache
                        // holding the previous values.
                        this.businessDayStart = this.ViewModel.BusinessDayStart;
                        this.businessDayEnd = this.ViewModel.BusinessDayEnd;
                        this.firstDayOfWeek = this.ViewModel.FirstDayOfWeek;
                        this.businessName = this.ViewModel.BusinessName;
                        this.businessEmail = this.ViewModel.BusinessEmail;
                        this.businessWebSite = this.ViewModel.BusinessWebSite;
                    }

                    // Only the modification flags of the report mail schedule are cleared here; no
                    // separate call in this method sends it on its own.
                    this.ViewModel.ReportMailSchedule.ResetModifications();
                }


                // The configuration snapshot is taken before the view model's flags are reset, and
                // it is sent on every save whatever section is shown.
                var configurationRoot = this.ViewModel.GetConfiguration();
                this.ViewModel.ResetModifications();

                await service.ConfigurationSetAsync(configurationRoot);
                // The cached configuration root is replaced only after the server call has
                // returned.
                this.configRoot = configurationRoot;


                #endregion

                #region - TimeNotifications - 

                if (this.ViewModel.TimeNotifications.HasModifications)
                {
                    this.ViewModel.TimeNotifications.ResetModifications();
                }

                #endregion

                #region - Currencies - 

                // Currencies are saved as a whole list in one bulk call, not item by item. Every
                // item is sent, including unchanged ones.
                if (this.ViewModel.MonetaryUnits.HasModifications)
                {
                    var controller = this.ViewModel.MonetaryUnits;
                    // The dictionary is keyed by view model instance, so each view model stays
                    // paired with the exact entity object it produced. After the bulk call, that
                    // same entity is fed back through FromSource. ToDictionary throws if the same
                    // instance appears twice in Items.
                    var mappingOfControllers = controller.Items.ToDictionary(x => x, y => y.ToSource());
                    var itemsToSave = mappingOfControllers.Values.ToList();

                    // The bulk call receives the same entity objects that are held in the
                    // dictionary. Any value the service writes into them is therefore visible to
                    // the FromSource loop below.
                    await service.MonetaryUnitUpdateAsync(itemsToSave);

                    // Each view model is refreshed from its own entity, so ids or values set
                    // during the save show up in the view model.
                    foreach (var x in mappingOfControllers)
                        x.Key.FromSource(x.Value);

                    controller.ResetModifications();
                    // The cache holds the very list that was sent, not a fresh conversion of the
                    // view models.
                    this.monetaryUnits = itemsToSave;
                }

                #endregion

                #region - Variables - 

                // Environment variables use the same bulk pattern as currencies: convert every
                // item, send the whole list once, refresh each view model from its own entity,
                // then reset and cache.
                if (this.ViewModel.Environment.HasModifications)
                {
                    var controller = this.ViewModel.Environment;
                    var mappingOfControllers = controller.Items.ToDictionary(x => x, y => y.ToSource());
                    var itemsToSave = mappingOfControllers.Values.ToList();
                    
                    await service.VariableUpdateAsync(itemsToSave);

                    foreach (var x in mappingOfControllers)
                        x.Key.FromSource(x.Value);

                    controller.ResetModifications();
                    this.variables = itemsToSave;
                }

                #endregion

                #region - Taxes - 

                // Taxes are sent in one bulk call, and two tax-group settings are written after
                // that call. Every tax item is sent, not only the changed ones.
                if (this.ViewModel.Taxes.HasModifications)
                {
                    var context = this.ViewModel.Taxes;
                    var mapping = context.Items.ToDictionary(x => x, y => y.ToSource());
                    var items = mapping.Values.ToList();

                    await service.TaxUpdateAsync(items);

                    foreach (var x in mapping)
                        x.Key.FromSource(x.Value);

                    // The VAT rate is cast to int and stored as its decimal text; an underlying
                    // value of 2, for example, is stored as "2". If either this selection or the
                    // advance payment type is unset, reading its Value throws. The catch below
                    // then reports the error, and the remaining sections are not saved.
                    await service.SettingSetAsync(Setting.VariableKeys.DEPOSIT_VAT_RATE, ((int)this.ViewModel.Taxes.SelectedVatRate!.Value).ToString(), Setting.VariableGroups.TAX);
                    await service.SettingSetAsync(Setting.VariableKeys.DEPOIST_ADVANCE_PAYMENT_TYPE, ((int)this.ViewModel.Taxes.SelectedAdvancePaymentType!.Value).ToString(), Setting.VariableGroups.TAX);

                    // The flags are cleared only after both settings have been written. A failure
                    // in the settings therefore keeps the tax section marked as modified.
                    context.ResetModifications();
                    this.taxes = items;
                }

                #endregion

                #region - Plugins - 

                // Plugins are only ever updated here: each modified plugin gets its own update
                // call, and no adds or removes are sent.
                if (this.ViewModel.PluginLib.HasModifications)
                {
                    foreach (var x in this.ViewModel.PluginLib.GetModified())
                    {
                        await service.PluginLibUpdateAsync(x.ToSource());
                    }

                    this.ViewModel.PluginLib.ResetModifications();
                    // The cache is rebuilt from every plugin view model, not only from the ones
                    // that were sent.
                    this.pluginLibs = this.ViewModel.PluginLib.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - Tasks - 

                // Tasks have two levels. The top level holds task categories, and each child model
                // holds the client tasks of one category. Categories are saved first, so a
                // category created in this save already carries its server id when the client
                // tasks are converted below.
                if (this.ViewModel.Task.HasModifications)
                {
                    var addedItems = this.ViewModel.Task.GetAdded();
                    var modifiedItemsNonAdded = this.ViewModel.Task.GetModifiedNonAdded();
                    var removedItems = this.ViewModel.Task.GetRemoved();

                    #region - TaskCategory -
                    #region - Add -
                    // Each category is converted once, and the id is read back from the same model
                    // object after the call. This depends on the add call filling in model.Id.
                    foreach (var add in addedItems)
                    {
                        var model = add.ToSource();
                        await service.TaskAddAsync(model);

                        add.Id = model.Id;
                    }
                    #endregion
                    #region - Update -
                    foreach (var update in modifiedItemsNonAdded)
                    {
                        await service.TaskUpdateAsync(update.ToSource());
                    }
                    #endregion
                    #region - Remove -
                    foreach (var remove in removedItems)
                    {
                        // The id to remove is taken from a fresh conversion of the view model
                        // rather than from the view model itself.
                        await service.TaskRemoveAsync(remove.ToSource().Id);
                    }
                    #endregion
                    #endregion
                    #region - ClientTask -
                    // Every child model is visited, whether or not it reports modifications; an
                    // unchanged child simply yields empty sets.
                    foreach (var childModel in this.ViewModel.Task.ChildModels)
                    {
                        var addedTasks = childModel.GetAdded();
                        var modifiedTasks = childModel.GetModifiedNonAdded();
                        var removedTasks = childModel.GetRemoved();

                        #region - Add -
                        {
                            // As with categories, the client task id is read back from the model
                            // object that was passed to the add call.
                            var enumerator = addedTasks.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var add = enumerator.Current;
                                var model = add.ToSource();
                                await service.ClientTaskAddAsync(model);

                                add.Id = model.Id;
                            }
                        }
                        #endregion
                        #region - Update - modifiedTasks
                        {
                            var enumerator = modifiedTasks.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var update = enumerator.Current;
                                await service.ClientTaskUpdateAsync(update.ToSource());
                            }
                        }
                        #endregion
                        #region - Remove - removedTasks
                        {
                            // Only removed client tasks whose TaskCategoryId is 0 are deleted
                            // here. Removed client tasks with any other category id are skipped
                            // and no call is made for them.
                            var enumerator = removedTasks.Where(x => x.TaskCategoryId == 0).GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var remove = enumerator.Current;
                                await service.ClientTaskRemoveAsync(remove.ToSource().Id);
                            }
                        }
                        #endregion
                    }
                    #endregion

                    // This cache is not materialized with ToList. It is a deferred query over the
                    // view model items and calls ToSource again each time it is enumerated.
                    this.tasks = this.ViewModel.Task.ItemsOfType<TaskBaseEditViewModelProxy>().Select(x => x.ToSource());
                    // The client task cache is rebuilt from scratch by concatenating the items of
                    // every child model, in child order.
                    this.clientTasks = new List<ClientTask>();

                    foreach (var group in this.ViewModel.Task.ChildModels)
                    {
                        var tasks = group.ItemsOfType<ClientTaskEditViewModelProxy>().Select(x => x.ToSource());
                        this.clientTasks.AddRange(tasks);
                    }

                    // Here the caches are built before the reset, whereas most other sections
                    // reset first and then rebuild.
                    this.ViewModel.Task.ResetModifications();
                }

                #endregion

                #region - Mapping - 

                // Mappings follow the standard add, update, remove pattern. After an add, only the
                // id is copied back into the view model.
                if (this.ViewModel.Mapping.HasModifications)
                {
                    var controller = this.ViewModel.Mapping;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -

                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.MappingAddAsync(entity);

                            // Only the id is copied back. Any other field the server may have
                            // changed stays as it was in the view model.
                            exEntity.Id = entity.Id;
                        }
                    }

                    #endregion

                    #region - Update -

                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.MappingUpdateAsync(entity);
                        }
                    }

                    #endregion

                    #region - Remove -

                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.MappingRemoveAsync(entity.Id);
                        }
                    }

                    #endregion

                    controller.ResetModifications();
                    this.mappings = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - HostGroup - 

                // Host groups copy the whole saved entity back through FromSource after both adds
                // and updates. The view model therefore picks up every field returned in the
                // entity, not just the id.
                if (this.ViewModel.HostGroup.HasModifications)
                {
                    var controller = this.ViewModel.HostGroup;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.HostGroupAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.HostGroupUpdateAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.HostGroupRemoveAsync(entity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.hostGroups = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - UserGroup - 

                // User groups add the ability to move members from a removed group into another
                // group. The MoveMap on the controller records those moves.
                if (this.ViewModel.UserGroup.HasModifications)
                {
                    var controller = this.ViewModel.UserGroup;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.UserGroupAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.UserGroupUpdateAsync(entity);
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            // newId stays null unless the removed group's id has an entry in
                            // MoveMap. For example, removing group 4 while MoveMap maps 4 to the
                            // view model of group 2 sends the pair (4, 2); with no entry it sends
                            // (4, null).
                            int? newId = null;
                            // Adds run before removes, so a target group created in this same save
                            // has already been through FromSource before its Id is read here.
                            if (controller.MoveMap.TryGetValue(exEntity.Id, out var movedModel))
                            {
                                newId = movedModel.Id;
                            }

                            var entity = exEntity.ToSource();
                            await service.UserGroupRemoveAsync(entity.Id, newId);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    // The move map is cleared only after every removal has been sent, so each
                    // removal in this pass can look up its target.
                    controller.MoveMap.Clear();
                    this.userGroups = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - AppGroup - 

                // Application groups use the standard pattern. FromSource is applied after adds
                // only; updates send the converted entity and do not read it back.
                if (this.ViewModel.AppGroup.HasModifications)
                {
                    var controller = this.ViewModel.AppGroup;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.AppGroupAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.AppGroupUpdateAsync(entity);
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.AppGroupRemoveAsync(entity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.appGroups = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - SecurityProfiles - 

                // Security profiles refresh their view model from the saved entity after both adds
                // and updates, the same way host groups do.
                if (this.ViewModel.SecurityProfile.HasModifications)
                {
                    var controller = this.ViewModel.SecurityProfile;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.SecurityProfileAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.SecurityProfileUpdateAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.SecurityProfileRemoveAsync(entity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.securityProfiles = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - Operators - 

                // Operators are created through a dedicated call. The new id is copied into two
                // places: the view model's UserId and the Id of its wrapped Entity.
                if (this.ViewModel.Operator.HasModifications)
                {
                    var controller = this.ViewModel.Operator;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.UserOperatorCreateAsync(entity);

                            // Both assignments are needed because the view model exposes the id as
                            // UserId while its Entity object keeps its own Id. Setting only one
                            // would leave them out of step.
                            exEntity.UserId = entity.Id;
                            exEntity.Entity.Id = entity.Id;
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.UserOperatorUpdateAsync(entity);
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.UserOperatorRemoveAsync(entity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.operators = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - HostLayoutGroup - 

                // Host layout groups use the host group pattern, refreshing the view model from
                // the entity after adds and updates.
                if (this.ViewModel.LayoutGroups.HasModifications)
                {
                    var controller = this.ViewModel.LayoutGroups;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.HostLayoutGroupAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.HostLayoutGroupUpdateAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.HostLayoutGroupRemoveAsync(entity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.hostLayoutGroups = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - Hosts - 

                // Hosts save their icons first, then the hosts. Only additions and edits of hosts
                // are sent here; no host removal call appears in this block.
                if (this.ViewModel.Hosts.HasModifications)
                {
                    var controller = this.ViewModel.Hosts;

                    #region - Icons -
                    #region - Add -
                    {
                        // Every pending icon is added and receives its server id. This happens
                        // before any host is converted, so each host converted afterward sees icon
                        // view models that already carry ids.
                        var addedIconsEnumerator = controller.AddedIcons.GetEnumerator();
                        while (addedIconsEnumerator.MoveNext())
                        {
                            var icon = addedIconsEnumerator.Current;
                            var iconEn = icon.ToSource();

                            await service.IconAddAsync(iconEn);

                            icon.Id = iconEn.Id;
                        }
                        // The pending icon list is emptied right after the loop, so a later save
                        // does not add the same icons again.
                        controller.AddedIcons.Clear();
                    }
                    #endregion
                    #region - Remove -
                    {
                        // Removed icons are deleted by id, and the pending removal list is cleared
                        // the same way as the added list.
                        var removedIconsEnumerator = controller.RemovedIcons.GetEnumerator();
                        while (removedIconsEnumerator.MoveNext())
                        {
                            var icon = removedIconsEnumerator.Current;

                            await service.IconRemoveAsync(icon.Id);
                        }
                        controller.RemovedIcons.Clear();
                    }
                    #endregion
                    #endregion

                    // Added and modified hosts come in two kinds, computers and endpoints. Each
                    // kind is sent in its own loop, filtered with OfType.
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();

                    #region - Add -
                    {
                        // Computers are added before endpoints, and each host view model is
                        // refreshed from its saved entity.
                        var enumerator = addedEntites.OfType<HostComputerViewModel>().GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.HostAddAsync(entity);

                            exEntity.FromSource(entity);
                        }

                        var enumerator2 = addedEntites.OfType<HostEndpointViewModel>().GetEnumerator();
                        while (enumerator2.MoveNext())
                        {
                            var exEntity = enumerator2.Current;
                            var entity = exEntity.ToSource();

                            await service.HostAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        // Updates follow the same split as adds: computers first, then endpoints,
                        // each refreshed after its call.
                        var enumerator = modifiedNonAddedEntites.OfType<HostComputerViewModel>().GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.HostUpdateAsync(entity);

                            exEntity.FromSource(entity);
                        }

                        var enumerator2 = modifiedNonAddedEntites.OfType<HostEndpointViewModel>().GetEnumerator();
                        while (enumerator2.MoveNext())
                        {
                            var exEntity = enumerator2.Current;
                            var entity = exEntity.ToSource();

                            await service.HostUpdateAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    // The icon cache is rebuilt from the entity locator's icon list, not from the
                    // host controller.
                    this.icons = this.EntityLocator.Icons.Select(x => x.ToSource()).ToList();
                    // The cache combines the converted computers and endpoints into one Host list.
                    // Cast gives both sequences the element type Host so that Union can join them.
                    this.hosts = controller.Items.OfType<HostComputerViewModel>().Select(x => x.ToSource()).Cast<Host>().Union(controller.Items.OfType<HostEndpointViewModel>().Select(x => x.ToSource())).ToList();
                }

                #endregion

                #region - FnBProducts - 

                // Products send their wrapped Entity objects directly instead of a ToSource
                // conversion. Only additions and edits are handled in this block.
                if (this.ViewModel.Products.HasModifications)
                {
                    var controller = this.ViewModel.Products;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntityViewModel = enumerator.Current;
                            // The view model's own entity object goes to the service. Whatever the
                            // service writes into it is then read back through FromSource.
                            var exEntity = exEntityViewModel.Entity;

                            await service.ProductAddAsync(exEntity);

                            exEntityViewModel.FromSource(exEntity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntityViewModel = enumerator.Current;
                            var exEntity = exEntityViewModel.Entity;

                            // A product with deep modifications gets the full update. Any other
                            // edited product gets the basic update.
                            if (exEntityViewModel.HasDeepModifications)
                                await service.ProductUpdateAsync(exEntity);
                            else
                                await service.ProductUpdateBasicAsync(exEntity);

                            exEntityViewModel.FromSource(exEntity);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    // The cache holds the view models' own Entity instances, not copies. Changing
                    // an item in this.products therefore changes that view model's entity as well.
                    this.products = controller.Items.Select(x => x.Entity).ToList();
                }

                #endregion

                #region - FnBProductGroups - 

                // Moving products within a product group only changes their DisplayOrder. The
                // change is written onto the cached product and the product is saved again.
                if (this.ViewModel.ProductGroups.GroupProducts.HasModifications)
                {
                    var controller = this.ViewModel.ProductGroups.GroupProducts;

                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();

                    #region - Update (DisplayOrder) -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var modifiedItem = enumerator.Current;

                            // The product is looked up by id in the cached product list. If the
                            // products block above ran, that list is the one it just rebuilt.
                            var itemToSave = this.products.Where(x => x.Id == modifiedItem.Id).FirstOrDefault();

                            // If no cached product has this id, nothing is sent for the item, yet
                            // its change is still cleared by the reset below.
                            if (itemToSave != null)
                            {
                                itemToSave.DisplayOrder = modifiedItem.DisplayOrder;

                                // The choice between full and basic update follows the product
                                // view model's deep modification flag. A product with no matching
                                // view model gets the basic update.
                                var vm = this.ViewModel.Products.Items.Where(x => x.Entity.Id == modifiedItem.Id).FirstOrDefault();
                                if (vm != null && vm.HasDeepModifications)
                                    await service.ProductUpdateAsync(itemToSave);
                                else
                                    await service.ProductUpdateBasicAsync(itemToSave);

                                // The group item is refreshed from the product that was saved, so
                                // it shows the stored DisplayOrder.
                                modifiedItem.FromSource(itemToSave);
                            }
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                }

                // Product groups themselves use the standard add, update, remove pattern,
                // refreshing the view model after adds and updates.
                if (this.ViewModel.ProductGroups.HasModifications)
                {
                    var controller = this.ViewModel.ProductGroups;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.ProductGroupAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();
                            await service.ProductGroupUpdateAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.ProductGroupRemoveAsync(entity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.productGroups = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - BillProfile - 

                // Billing profiles delete their removed items first and only then add and update.
                // This differs from most other sections, which remove last.
                if (this.ViewModel.BillingProfiles.HasModifications)
                {
                    var controller = this.ViewModel.BillingProfiles;

                    var addedItems = controller.GetAdded();
                    var modifiedItemsNonAdded = controller.GetModifiedNonAdded();
                    var removedItems = controller.GetRemoved();
                    {
                        var enumerator = removedItems.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var billProfileModel = enumerator.Current;
                            var entity = billProfileModel.ToSource();
                            await service.BillProfileRemoveAsync(entity.Id);
                        }
                    }

                    #region - Add -

                    {
                        var enumerator = addedItems.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var billProfileModel = enumerator.Current;
                            var entity = billProfileModel.ToSource();

                            await service.BillProfileAddAsync(entity);

                            // New profiles are refreshed from the saved entity, so they pick up
                            // the id the service set.
                            billProfileModel.FromSource(entity);
                        }
                    }

                    #endregion

                    #region - Update -

                    {
                        var enumerator = modifiedItemsNonAdded.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var billProfileController = enumerator.Current;
                            await service.BillProfileUpdateAsync(billProfileController.ToSource());
                        }
                    }

                    #endregion

                    controller.ResetModifications();
                    this.billProfiles = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - Attributes ( Not optimize )- 

                // Attributes use the standard pattern, but each set is fetched inside its own
                // block, right before its loop runs.
                if (this.ViewModel.Attributes.HasModifications)
                {
                    var controller = this.ViewModel.Attributes;

                    #region - Add -
                    {
                        var addedEntites = controller.GetAdded();
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            // Each added attribute is refreshed from the saved entity. By the time
                            // the update set is fetched below, the adds have already been sent.
                            await service.AttributeAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            await service.AttributeUpdateAsync(exEntity.ToSource());
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var removedEntites = controller.GetRemoved();
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            // Removed attributes are deleted by the view model's own Id, without
                            // converting them first.
                            await service.AttributeRemoveAsync(exEntity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.attributes = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - PresetTimeSale - 

                // Time presets follow the attribute pattern. The cache below is sorted by
                // DisplayOrder rather than kept in view model order.
                if (this.ViewModel.Presets.Time.HasModifications)
                {
                    var controller = this.ViewModel.Presets.Time;

                    #region - Add -
                    {
                        var addedEntites = controller.GetAdded();
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.PresetTimeSaleAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            await service.PresetTimeSaleUpdateAsync(exEntity.ToSource());
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var removedEntites = controller.GetRemoved();
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            await service.PresetTimeSaleRemoveAsync(exEntity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    // Sorting the cache means, for example, that presets shown in the order 3, 1,
                    // 2 are cached as 1, 2, 3.
                    this.presetTime = controller.Items.Select(x => x.ToSource()).OrderBy(x => x.DisplayOrder).ToList();
                }

                #endregion

                #region - PresetTimeSaleMoney - 

                // Money presets mirror the time presets, including the DisplayOrder sort of the
                // cache.
                if (this.ViewModel.Presets.Money.HasModifications)
                {
                    var controller = this.ViewModel.Presets.Money;

                    #region - Add -
                    {
                        var addedEntites = controller.GetAdded();
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.PresetTimeSaleMoneyAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            await service.PresetTimeSaleMoneyUpdateAsync(exEntity.ToSource());
                        }
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var removedEntites = controller.GetRemoved();
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            await service.PresetTimeSaleMoneyRemoveAsync(exEntity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.presetMoney = controller.Items.Select(x => x.ToSource()).OrderBy(x => x.DisplayOrder).ToList();
                }

                #endregion

                #region - ProductTime - 

                // Product priorities are sent as a single map from product id to use order. For
                // example, rows (product 5, order 2) and (product 7, order 1) become {5: 2, 7: 1}.
                // ToDictionary throws if two rows share a product id.
                if (this.ViewModel.Priority.HasModifications)
                {
                    var controller = this.ViewModel.Priority;
                    var mappingOfControllers = controller.Items.ToDictionary(x => x.ProductId, y => y.UseOrder);

                    await service.ProductPrioritySetAsync(mappingOfControllers);

                    // Only cached products of type ProductTime receive the new order; other
                    // product types in the cache are left alone.
                    var ex_entities = this.products.OfType<ProductTime>().ToList();
                    foreach (var productPriority in mappingOfControllers)
                    {
                        // SingleOrDefault throws if two cached time products share the same id. A
                        // product id that is missing from the cache is simply skipped.
                        var ex_entity = ex_entities.Where(x => x.Id == productPriority.Key).SingleOrDefault();
                        if (ex_entity != null)
                        {
                            ex_entity.UseOrder = productPriority.Value;
                        }
                    }

                    controller.ResetModifications();
                }

                #endregion

                #region - Register - 

                // Registers only send additions and edits; no remove call is made for registers
                // here.
                if (this.ViewModel.Registers.HasModifications)
                {
                    var controller = this.ViewModel.Registers;

                    #region - Add -
                    {
                        var addedEntites = controller.GetAdded();
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.RegisterAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            await service.RegisterUpdateAsync(exEntity.ToSource());
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.registers = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - AssetTypes - 

                // Asset types add one at a time but send all edits in one bulk call, then remove
                // one at a time.
                if (this.ViewModel.AssetTypes.HasModifications)
                {
                    var controller = this.ViewModel.AssetTypes;

                    #region - Add -
                    {
                        var addedEntites = controller.GetAdded();
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.AssetTypeAddAsync(entity);

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                        // Edited asset types are converted once and sent together; the view models
                        // are not refreshed from the converted list.
                        var itemsToSave = modifiedNonAddedEntites.Select(model => model.ToSource()).ToList();
                        await service.AssetTypeUpdateAsync(itemsToSave);
                    }
                    #endregion
                    #region - Remove - 
                    {
                        var removedEntites = controller.GetRemoved();
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            await service.AssetTypeRemoveAsync(exEntity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.assetTypes = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - Waiting line - 

                // Waiting lines are sent as a full list. The list the service returns becomes the
                // cache directly, instead of a conversion of the view models.
                if (this.ViewModel.WaitingLines.HasModifications)
                {
                    var itemsToSave = this.ViewModel.WaitingLines.Items.Select(WL => WL.ToSource()).ToList();
                    this.waitingLines = await service.WaitingLineAddOrUpdateAsync(itemsToSave);
                    this.ViewModel.WaitingLines.ResetModifications();
                }

                // Waiting line priorities map each user group id to its DisplayOrder. For example,
                // groups 3 and 8 with orders 1 and 2 give {3: 1, 8: 2}.
                if (this.ViewModel.WaitingLines.Priorities.HasModifications)
                {
                    var itemsToSave = this.ViewModel.WaitingLines.Priorities
                        .Items
                        .ToDictionary(UG => UG.UserGroupId, UG => UG.DisplayOrder);

                    await service.WaitingLinePrioritiesSetAsync(itemsToSave);
                    this.ViewModel.WaitingLines.Priorities.ResetModifications();


                    foreach (var PRIORITY in itemsToSave)
                    {
                        // The cached user group with this id takes the new priority; using the
                        // example above, group 3 gets WaitingLinePriority 1. A duplicate id in the
                        // cache makes SingleOrDefault throw.
                        var userGroup = this.userGroups.Where(UG => UG.Id == PRIORITY.Key).SingleOrDefault();
                        if (userGroup != null)
                        {
                            userGroup.WaitingLinePriority = PRIORITY.Value;
                        }
                    }
                }
                #endregion

                #region - Payments - 

                // Each payment provider keeps its options in a store. Only providers that report
                // modifications are written, each paired with the options type of its payment
                // provider.
                if (this.ViewModel.PaymentMethods.PaymentProviders.HasModifications)
                {
                    foreach (var paymentController in this.ViewModel.PaymentMethods.PaymentProviders.Items)
                    {
                        if (paymentController.HasModifications)
                        {
                            // The write pack couples the provider's options type with the
                            // converted option values, so the store knows which options type the
                            // values belong to.
                            var options = new StoreOptionsWritePack(
                                paymentController.PaymentProvider.OptionsType,
                                paymentController.ToSource());

                            await service.StoreOptionsWriteAsync(options);
                        }
                    }

                    this.ViewModel.PaymentMethods.PaymentProviders.ResetModifications();
                    // The provider cache is rebuilt as new view models holding copies of each
                    // option's key, name and value. It does not reuse the screen's controllers.
                    this.paymentProviders = new List<PaymentProviderViewModel>();

                    foreach (var x in this.ViewModel.PaymentMethods.PaymentProviders.Items)
                    {
                        var paymentProviderEntity = new PaymentProviderViewModel();
                        paymentProviderEntity.PaymentProvider = x.PaymentProvider;

                        var listOfProvOpt = new List<PaymentProviderOptionViewModel>();

                        foreach (var provOpt in x.Items)
                        {
                            // Only Key, Name and Value are copied into the cached option; nothing
                            // else from the controller's option items is carried over.
                            listOfProvOpt.Add(new PaymentProviderOptionViewModel() { Key = provOpt.Key, Name = provOpt.Name, Value = provOpt.Value });
                        }

                        // Each cached provider is filled through InitFrom after all of its options
                        // have been copied.
                        paymentProviderEntity.InitFrom(listOfProvOpt);
                        this.paymentProviders.Add(paymentProviderEntity);
                    }
                }

                // Payment methods use the same bulk pattern as currencies. Every method is sent
                // once, and each view model is refreshed from its own entity.
                if (this.ViewModel.PaymentMethods.HasModifications)
                {
                    var controller = this.ViewModel.PaymentMethods;
                    var mappingOfControllers = controller.Items.ToDictionary(x => x, y => y.ToSource());
                    var itemsToSave = mappingOfControllers.Values.ToList();

                    await service.PaymentMethodUpdateAsync(itemsToSave);

                    foreach (var x in mappingOfControllers)
                        x.Key.FromSource(x.Value);

                    controller.ResetModifications();
                    this.paymentMethods = itemsToSave;
                }
                #endregion

                #region - Device - 

                // Devices are created and updated through dedicated API models. Removing a device
                // also removes it from every cached host's device list.
                if (this.ViewModel.HdmiDevices.HasModifications)
                {
                    var controller = this.ViewModel.HdmiDevices;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            // The create model carries only the name and the unique id; the
                            // returned result supplies the new id.
                            var result = await service.DeviceCreateAsync((new Welvinex.Web.Api.Models.DeviceModelCreate()
                            {
                                Name = entity.Name,
                                HdmiDevice = new Welvinex.Web.Api.Models.DeviceModelHdmi
                                {
                                    UniqueId = entity.UniqueId
                                }
                            }));

                            // The new id is set on the converted entity before FromSource, so the
                            // view model receives it.
                            entity.Id = result.Id;
                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            // Updates send the id, the name and the unique id. No other device
                            // field goes to the server here.
                            await service.DeviceUpdateAsync((new Welvinex.Web.Api.Models.DeviceModelUpdate()
                            {
                                Id = entity.Id,
                                Name = entity.Name,
                                HdmiDevice = new Welvinex.Web.Api.Models.DeviceModelHdmi
                                {
                                    UniqueId = entity.UniqueId
                                }
                            }));
                        }
                    }
                    #endregion
                    #region - Remove -
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.DeviceDeleteAsync(entity.Id);

                            // After each delete, every cached host that is not deleted and has a
                            // device list loses its entry with the deleted device's id. This keeps
                            // the host cache in step without reloading it.
                            var currentHosts = this.hosts.Where(x => !x.IsDeleted && x.Devices != null).ToList();
                            foreach (var host in currentHosts)
                            {
                                var hostDevices = host.Devices;
                                var deviceToRemove = hostDevices.Where(x => x.Id == entity.Id).FirstOrDefault();
                                host.Devices.Remove(deviceToRemove);
                            }
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.hdmiDevices = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - AssistanceRequestTypes - 

                // Assistance request types use dedicated create and update models. The returned id
                // is copied onto the entity before the view model is refreshed.
                if (this.ViewModel.AssistanceRequestTypes.HasModifications)
                {
                    var controller = this.ViewModel.AssistanceRequestTypes;
                    var addedEntites = controller.GetAdded();
                    var modifiedNonAddedEntites = controller.GetModifiedNonAdded();
                    var removedEntites = controller.GetRemoved();

                    #region - Add -
                    {
                        var enumerator = addedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            var result = await service.AssistanceRequestTypeCreateAsync((new Welvinex.Web.Api.Models.AssistanceRequestTypeModelCreate()
                            {
                                Title = entity.Title,
                                DisplayOrder = entity.DisplayOrder
                            }));
                            entity.Id = result.Id;

                            exEntity.FromSource(entity);
                        }
                    }
                    #endregion
                    #region - Update -
                    {
                        var enumerator = modifiedNonAddedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            // The update model also carries IsDeleted, so that flag is sent with
                            // the title and display order.
                            await service.AssistanceRequestTypeUpdateAsync((new Welvinex.Web.Api.Models.AssistanceRequestTypeModelUpdate()
                            {
                                Id = entity.Id,
                                Title = entity.Title,
                                DisplayOrder = entity.DisplayOrder,
                                IsDeleted = entity.IsDeleted
                            }));
                        }
                    }
                    #endregion
                    #region - Remove -
                    {
                        var enumerator = removedEntites.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var exEntity = enumerator.Current;
                            var entity = exEntity.ToSource();

                            await service.AssistanceRequestTypeDeleteAsync(entity.Id);
                        }
                    }
                    #endregion

                    controller.ResetModifications();
                    this.assistanceRequestTypes = controller.Items.Select(x => x.ToSource()).ToList();
                }

                #endregion

                #region - MessageService - 

                // SMS settings are saved only when the section reports modifications and a
                // provider is selected. Only the selected provider's options are written.
                if (this.ViewModel.SMSGateWayProviders.HasModifications == true &&
                    this.ViewModel.SMSGateWayProviders.SelectedItem != null)
                {
                    // The selected provider's options go to the store only if that provider itself
                    // has modifications. The section's flags are reset either way.
                    if (this.ViewModel.SMSGateWayProviders.SelectedItem.HasModifications)
                    {
                        var options = new StoreOptionsWritePack(
                                this.ViewModel.SMSGateWayProviders.SelectedItem.SmsProvider.OptionsType,
                                this.ViewModel.SMSGateWayProviders.SelectedItem.ToSource());

                        await service.StoreOptionsWriteAsync(options);
                    }

                    this.ViewModel.SMSGateWayProviders.ResetModifications();
                    // The cached provider is matched by the Guid of its SMS provider. If no cached
                    // provider has that Guid, the cache is left unchanged.
                    var foundProvider = this.smsProviders.Where(a => a.SmsProvider.Guid == this.ViewModel.SMSGateWayProviders!.SelectedItem.SmsProvider.Guid).FirstOrDefault();

                    if (foundProvider != null)
                    {
                        var providerOptions = new List<SmsProviderOptionViewModel>();
                        foreach (var x in this.ViewModel.SMSGateWayProviders!.SelectedItem.Items)
                        {
                            // Unlike the payment options, the copied SMS options also keep their
                            // AllowedValues.
                            providerOptions.Add(new SmsProviderOptionViewModel() { Key = x.Key, Name = x.Name, Value = x.Value, AllowedValues = x.AllowedValues });
                        }

                        foundProvider.InitFrom(providerOptions);
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Sections that finished before the exception stay saved on the server and keep
                // their reset flags. Sections whose ResetModifications was not reached keep their
                // pending modifications.
                await this.ShowErrorMessageAsync(ex);
                return;
            }

            finally
            {
                // The busy indicator is closed on every path: after a full save, and also after
                // the catch returns.
                await busyManager.CloseAsync();
            }
        }

        #endregion

        #endregion
    }
}
