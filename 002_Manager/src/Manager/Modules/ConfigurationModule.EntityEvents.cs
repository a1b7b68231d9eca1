/*
 * Handles entity change events for the configuration module: after the base handling, removing
 * host groups clears the group link on each host in hosts that pointed at them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Schema;
using Microsoft.Win32;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using Manager.Views;
using Welvinex.Web.Api;
using SharedLib.Views;
using SharedLib;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;
using Welvinex.DAL;
using Manager.ViewModels;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using System.Net.Http.Headers;

namespace Manager.Modules
{
    public partial class ConfigurationModule : ModuleBase
    {
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
            // Other entity types get only the base handling.
            if (e is EntityEventArgs<HostGroup> HG)
            {
                // ToList collects the matching hosts so that List.ForEach can set each HostGroupId
                // to null.
                foreach (var removed in HG.RemovedItems)
                    hosts.Where(x=>x.HostGroupId==removed.Id).ToList().ForEach(host=>host.HostGroupId=null);
            }
        }
    }
}
