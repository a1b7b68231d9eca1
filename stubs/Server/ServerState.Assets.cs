// Stand-in of the Welvinex server: the asset types with their assets, and the assistance requests the client PCs send.
using System.Collections.Generic;
using System.Linq;
using SharedLib.Commands;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Handlers

        private void AddAssetHandlers()
        {
            On(ManagerToServiceOpType.AssetTypeAdd, (manager, args) => SaveAssetType((AssetType)args[0]));
            On(ManagerToServiceOpType.AssetTypeUpdate, (manager, args) => ((IEnumerable<AssetType>)args[0]).Select(SaveAssetType).ToList());
            On(ManagerToServiceOpType.AssetTypeRemove, (manager, args) =>
            {
                foreach (var asset in All<Asset>().Where(x => x.AssetTypeId == (int)args[0]).ToList())
                {
                    GenericRemove(typeof(Asset), asset.Id);
                }

                return GenericRemove(typeof(AssetType), (int)args[0]);
            });
        }

        #endregion

        #region Functions

        /// <summary>
        /// Receives an assistance request from the client PC of the host and tells the Managers.
        /// </summary>
        public AssistanceRequestModel AddAssistanceRequest(int hostId, int? userId, int assistanceRequestTypeId, string note)
        {
            var request = (AssistanceRequestModel)Add(typeof(AssistanceRequestModel), new AssistanceRequestModel
            {
                HostId = Get<Host>(hostId).Id,
                UserId = userId,
                AssistanceRequestTypeId = assistanceRequestTypeId,
                Note = note,
                Status = Welvinex.DAL.Entities.AssistanceRequestStatus.Open,
            });
            Changed(typeof(AssistanceRequest), EntityEventType.Added, CopyProperties(request, new AssistanceRequest()));
            return request;
        }

        /// <summary>
        /// Stores the asset type and its assets as the type lists them; the assets it no longer lists are removed.
        /// </summary>
        private AssetType SaveAssetType(AssetType type)
        {
            if (type.Id == 0)
            {
                GenericAdd(typeof(AssetType), type, false, false);
            }
            else
            {
                GenericUpdate(typeof(AssetType), type);
            }

            foreach (var removed in All<Asset>().Where(x => x.AssetTypeId == type.Id && type.Assets.All(asset => asset.Id != x.Id)).ToList())
            {
                GenericRemove(typeof(Asset), removed.Id);
            }

            foreach (var asset in type.Assets)
            {
                asset.AssetTypeId = type.Id;
                if (asset.Id == 0)
                {
                    GenericAdd(typeof(Asset), asset, false, false);
                }
                else
                {
                    GenericUpdate(typeof(Asset), asset);
                }
            }

            return type;
        }

        #endregion
    }
}
