// Stand-in of the Welvinex server: apps, assets, assistance requests, waiting lines and the configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IntegrationLib;
using Microsoft.Extensions.Options;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Configuration;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Web.Api.Models;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Fields
        private readonly Dictionary<string, IDictionary<string, string>> options = new Dictionary<string, IDictionary<string, string>>();
        private ConfigurationRoot configuration = new ConfigurationRoot
        {
            Global = new GlobalConfiguration(),
            Service = new ServiceConfig
            {
                Network = new ServiceNetworkConfig { BindIpAddress = "0.0.0.0", BindPort = 44966, ManagerBindPort = 44967 },
                General = new ServiceGeneralConfig(),
                Database = new ServiceDatabaseConfig(),
                FileSystem = new ServiceFileSystemConfig(),
            },
            Client = new ClientConfig { General = new ClientGeneralConfig(), Shell = new ClientShellConfig() },
        };
        #endregion

        #region Handlers

        private void AddOtherHandlers()
        {
            On(ManagerToServiceOpType.AppGetWithoutExe, (manager, args) => All<App>().Select(app =>
            {
                var copy = (App)CopyProperties(app, new App());
                copy.AppExes = new HashSet<AppExe>();
                return copy;
            }).ToList());
            On(ManagerToServiceOpType.AppGetGraph, (manager, args) => Graph((int)args[0]));
            On(ManagerToServiceOpType.AppGetImageEntity, (manager, args) => Get<App>((int)args[0]).Image);
            On(ManagerToServiceOpType.AppRenameEntity, (manager, args) => ChangeApp((int)args[0], app => app.Title = (string)args[1]));
            On(ManagerToServiceOpType.AppMoveEntity, (manager, args) => ChangeApp((int)args[0], app => app.AppCategoryId = (int)args[1]));
            On(ManagerToServiceOpType.AppCategoryMoveEntity, (manager, args) =>
            {
                var category = Get<AppCategory>((int)args[0]);
                category.ParentId = Arg<int?>(args, 1);
                Changed(typeof(AppCategory), EntityEventType.Updated, category);
                return null;
            });
            On(ManagerToServiceOpType.AppGetByUsage, (manager, args) => AppsByUsage((DateTime)args[0], (DateTime)args[1], (int)args[2], (FilterResultDirection)args[3], args[4] as string));
            On(ManagerToServiceOpType.AppExeGetWithDeployment, (manager, args) => Graph((int)args[0]).AppExes.ToList());
            On(ManagerToServiceOpType.DeploymentGetDependentApp, (manager, args) => AppsUsing(exe => exe.Deployments.Any(x => x.DeploymentId == (int)args[0])));
            On(ManagerToServiceOpType.PersonalFileGetDependentApp, (manager, args) => AppsUsing(exe => exe.PersonalFiles.Any(x => x.PersonalFileId == (int)args[0])));
            On(ManagerToServiceOpType.LicenseGetDependentApp, (manager, args) => AppsUsing(exe => exe.Licenses.Any(x => x.LicenseId == (int)args[0])));

            // Usage statistics come from the hosts' sessions, which the stand-in does not record.
            On(ManagerToServiceOpType.AppStatGetEntity, (manager, args) => new List<AppStat>());
            On(ManagerToServiceOpType.VariableGet, (manager, args) => args.Length > 0
                ? All<Variable>().Where(x => x.Scope.HasFlag((ModuleScopes)args[0])).ToList()
                : All<Variable>().ToList());

            On(ManagerToServiceOpType.AssetInfoGet, (manager, args) => Where(All<Asset>(), args[0] as IEnumerable<Filter>).Select(asset => new AssetTransactionInfoExtended
            {
                AssetId = asset.Id,
                AssetTypeId = asset.AssetTypeId,
                Number = asset.Number,
                Tag = asset.Tag,
                IsEnabled = asset.IsEnabled,
                UsedById = ActiveCheckout(asset.Id)?.UserId,
            }).ToList());
            On(ManagerToServiceOpType.AssetCheckOut, (manager, args) =>
            {
                var asset = Get<Asset>((int)args[0]);
                if (!asset.IsEnabled)
                {
                    throw new AssetException(AssetExceptionErrorCode.Disabled);
                }

                if (ActiveCheckout(asset.Id) != null)
                {
                    throw new AssetException(AssetExceptionErrorCode.NotCheckedIn);
                }

                return GenericAdd(typeof(AssetTransaction), new AssetTransaction
                {
                    AssetId = asset.Id,
                    Asset = asset,
                    AssetTypeId = asset.AssetTypeId,
                    AssetTypeName = Find<AssetType>(asset.AssetTypeId)?.Name,
                    UserId = Get<UserMember>((int)args[1]).Id,
                    CreatedById = manager.Operator.Id,
                    IsActive = true,
                }, false, false);
            });
            On(ManagerToServiceOpType.AssetCheckIn, (manager, args) => CheckIn(manager, new[] { ActiveCheckout((int)args[0]) ?? throw new AssetException(AssetExceptionErrorCode.AlreadyCheckedIn) }));
            On(ManagerToServiceOpType.AssetCheckInByUser, (manager, args) => CheckIn(manager, All<AssetTransaction>().Where(x => x.IsActive && x.UserId == (int)args[0]).ToList()));
            On(ManagerToServiceOpType.AssetCheckoutInfoGet, (manager, args) => All<AssetTransaction>().Where(x => x.IsActive).Select(x => new AssetCheckoutInfo
            {
                AssetId = x.AssetId,
                AssetTypeId = x.AssetTypeId,
                Number = x.Asset?.Number ?? 0,
                Tag = x.Asset?.Tag,
                UsedById = x.UserId,
                CheckOutOperatorId = x.CreatedById,
                CheckOutTime = x.CreatedTime,
            }).ToList());

            On(ManagerToServiceOpType.AssistanceRequestAccept, (manager, args) => SetAssistanceRequestStatus((int)args[0], Welvinex.DAL.Entities.AssistanceRequestStatus.Completed));
            On(ManagerToServiceOpType.AssistanceRequestReject, (manager, args) => SetAssistanceRequestStatus((int)args[0], Welvinex.DAL.Entities.AssistanceRequestStatus.Rejected));

            On(ManagerToServiceOpType.WaitingLineGet, (manager, args) => All<HostGroupWaitingLine>().ToList());
            // A waiting line has the id of its host group: it is added under that id or replaces the stored one.
            On(ManagerToServiceOpType.WaitingLineAddOrUpdate, (manager, args) =>
            {
                var lines = ((IEnumerable<HostGroupWaitingLine>)args[0]).ToList();
                lines.ForEach(line => Items(typeof(HostGroupWaitingLine))[Get<HostGroup>(line.Id).Id] = line);
                return lines;
            });
            On(ManagerToServiceOpType.WaitingLinePrioritiesSet, (manager, args) =>
            {
                foreach (var pair in (Dictionary<int, int>)args[0])
                {
                    Get<UserGroup>(pair.Key).WaitingLinePriority = pair.Value;
                }

                return null;
            });
            On(ManagerToServiceOpType.WaitingLineAddUser, (manager, args) =>
            {
                var user = Get<UserMember>((int)args[0]);
                if (sessions.Any(x => x.UserId == user.Id && !x.End.HasValue))
                {
                    throw new WaitingLineException(WaitingLineExceptionErrorCode.AlreadyLoggedIn);
                }

                if (args.Length > 1 && IsDisallowed(user, (int)args[1]))
                {
                    throw new WaitingLineException(WaitingLineExceptionErrorCode.DisallowedHostGroup);
                }

                // A line the waiting lines section saved as disabled takes no one.
                if (args.Length > 1 && Find<HostGroupWaitingLine>((int)args[1])?.IsEnabled == false)
                {
                    throw new WaitingLineException(WaitingLineExceptionErrorCode.NotActive);
                }

                var groups = args.Length > 1 ? new[] { Get<HostGroup>((int)args[1]) } : All<HostGroup>().Where(group => !IsDisallowed(user, group.Id) && Find<HostGroupWaitingLine>(group.Id)?.IsEnabled != false).ToArray();
                var entries = groups.Where(group => !All<HostGroupWaitingLineEntry>().Any(x => x.UserId == user.Id && x.HostGroupId == group.Id))
                    .Select(group => (HostGroupWaitingLineEntry)Add(typeof(HostGroupWaitingLineEntry), new HostGroupWaitingLineEntry
                    {
                        HostGroupId = group.Id,
                        UserId = user.Id,
                        Position = All<HostGroupWaitingLineEntry>().Count(x => x.HostGroupId == group.Id) + 1,
                    }))
                    .ToList();
                if (entries.Count == 0)
                {
                    throw new WaitingLineException(WaitingLineExceptionErrorCode.AlreadyInWaitingLine);
                }

                entries.ForEach(x => Renumber(Prioritized(x)));
                WaitingLineChanged(entries.Select(x => x.HostGroupId));
                return entries;
            });
            On(ManagerToServiceOpType.WaitingLineRemoveUser, (manager, args) =>
            {
                var removed = All<HostGroupWaitingLineEntry>().Where(x => x.UserId == (int)args[0] && (args.Length < 2 || x.HostGroupId == (int)args[1])).ToList();
                if (removed.Count == 0)
                {
                    throw new WaitingLineException(WaitingLineExceptionErrorCode.NotInWaitingLine);
                }

                removed.ForEach(x => Items(typeof(HostGroupWaitingLineEntry)).Remove(x.Id));
                foreach (var groupId in removed.Select(x => x.HostGroupId).Distinct())
                {
                    Renumber(WaitingLine(groupId));
                }

                WaitingLineChanged(removed.Select(x => x.HostGroupId));
                return removed.Select(x => x.Id).ToList();
            });
            On(ManagerToServiceOpType.WaitingLineEntryMoveTo, (manager, args) =>
            {
                var entry = Get<HostGroupWaitingLineEntry>((int)args[0]);
                var line = WaitingLine(entry.HostGroupId);
                line.Remove(entry);
                line.Insert(Math.Max(0, Math.Min(line.Count, (int)args[1] - 1)), entry);
                entry.IsManualPosition = true;
                Renumber(line);
                WaitingLineChanged(new[] { entry.HostGroupId });
                return null;
            });
            On(ManagerToServiceOpType.WaitingLineEntryInfoGet, (manager, args) => All<HostGroupWaitingLineEntry>().Select(EntryInfo).ToList());

            On(ManagerToServiceOpType.ReservationInfoGet, (manager, args) => Reservations((ReservationFilter)args[0]));
            On(ManagerToServiceOpType.LicenseReservationGet, (manager, args) => LicenseReservations());

            On(ManagerToServiceOpType.ConfigurationGet, (manager, args) => configuration);
            On(ManagerToServiceOpType.ConfigurationSet, (manager, args) => configuration = (ConfigurationRoot)args[0]);

            // The stand-in holds no license (it answers as a server whose license and trial have expired), no client
            // languages or skins and no provider plugins.
            On(ManagerToServiceOpType.SystemLicenseGet, (manager, args) => new LicenseV2 { IsServerExpired = true, IsServerTrialExpired = true });
            On(ManagerToServiceOpType.LanguagesGet, (manager, args) => new List<string>());
            On(ManagerToServiceOpType.SkinsGet, (manager, args) => new List<string>());
            On(ManagerToServiceOpType.PaymentProviderMetadataGet, (manager, args) => new List<PaymentProviderMetadataModel>());
            On(ManagerToServiceOpType.SmsProviderMetadataGet, (manager, args) => new List<PaymentProviderMetadataModel>());

            On(ManagerToServiceOpType.StoreOptionsRead, (manager, args) => new StoreOptionsReadPack
            {
                ValueStore = (options.TryGetValue((string)args[0], out var values) ? values : new Dictionary<string, string>())
                    .ToDictionary(x => new StoreOptionMetadata { Key = x.Key, Name = x.Key }, x => new StoreOptionReadValue { Value = x.Value }),
            });
            On(ManagerToServiceOpType.StoreOptionsWrite, (manager, args) =>
            {
                var pack = (StoreOptionsWritePack)args[0];
                options[pack.OptionsType] = new Dictionary<string, string>(pack.Values);
                return null;
            });
        }

        #endregion

        #region Functions

        private object ChangeApp(int appId, Action<App> change)
        {
            var app = Get<App>(appId);
            change(app);
            Changed(typeof(App), EntityEventType.Updated, app);
            return null;
        }

        private List<App> AppsUsing(Func<AppExe, bool> predicate)
        {
            return All<App>().Where(app => app.AppExes.Any(predicate)).ToList();
        }

        private AssetTransaction ActiveCheckout(int assetId)
        {
            return All<AssetTransaction>().FirstOrDefault(x => x.IsActive && x.AssetId == Get<Asset>(assetId).Id);
        }

        private object CheckIn(ServerDispatcher manager, IEnumerable<AssetTransaction> transactions)
        {
            foreach (var transaction in transactions)
            {
                transaction.IsActive = false;
                transaction.CheckInTime = DateTime.Now;
                transaction.CheckedInById = manager.Operator.Id;
                Changed(typeof(AssetTransaction), EntityEventType.Updated, transaction);
            }

            return null;
        }

        private object SetAssistanceRequestStatus(int requestId, Welvinex.DAL.Entities.AssistanceRequestStatus status)
        {
            var request = Get<AssistanceRequestModel>(requestId);
            request.Status = status;
            Changed(typeof(AssistanceRequest), EntityEventType.Updated, CopyProperties(request, new AssistanceRequest()));
            return null;
        }

        /// <summary>
        /// The entries of the host group's waiting line, first to last.
        /// </summary>
        private List<HostGroupWaitingLineEntry> WaitingLine(int hostGroupId)
        {
            return All<HostGroupWaitingLineEntry>().Where(x => x.HostGroupId == hostGroupId).OrderBy(x => x.Position).ToList();
        }

        private static void Renumber(List<HostGroupWaitingLineEntry> line)
        {
            for (var i = 0; i < line.Count; i++)
            {
                line[i].Position = i + 1;
            }
        }

        private void WaitingLineChanged(IEnumerable<int> hostGroupIds)
        {
            server.Push(hostGroupIds.Distinct()
                .Select(id => new WaitingLineEventArgs { HostGroupId = id, ActiveEntries = WaitingLine(id).Select(EntryInfo).ToList() })
                .ToArray<EventArgs>());
        }

        private WaitingEntryInfo EntryInfo(HostGroupWaitingLineEntry entry)
        {
            return new WaitingEntryInfo
            {
                EntryId = entry.Id,
                HostGroupId = entry.HostGroupId,
                UserId = entry.UserId,
                Position = entry.Position,
                IsManualPosition = entry.IsManualPosition,
                CreatedTime = entry.CreatedTime,
                TimeInLine = (DateTime.Now - entry.CreatedTime).TotalSeconds,
                State = entry.State,
                EstimatedHostId = EstimatedHost(entry),
                EstimatedWaitTime = EstimatedHost(entry).HasValue ? 0 : (double?)null,
            };
        }

        #endregion
    }
}
