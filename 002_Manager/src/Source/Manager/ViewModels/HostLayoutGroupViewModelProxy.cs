/*
 * Edits one host layout group: its name, its display order, and one layout row per host.
 * FromSource turns each stored layout into a row proxy and adds a 64×64 default row for each
 * locator host that has no layout. It then copies each host's number, name, deletion flag and
 * group name onto its row before loading the rows sorted by host name. ToSource builds a new
 * HostLayoutGroup from the edited values and the converted rows. Rows for deleted hosts stay
 * loaded but are hidden by the filter.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;


namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostLayoutGroupViewModelProxy : ItemsListViewModelBaseOfType<HostLayoutGroupLayoutViewModelProxy, SharedLib.Views.IView>, ISourceConverter<HostLayoutGroup>, IDisplayOrder
    {

        [ImportingConstructor]
        public HostLayoutGroupViewModelProxy()
        {
            IsTrackingModifications = true;
        }


        private string name;
        private int id;
        private int displayOrder;

        [Import]
        CompositionService CompositionService { get; set; }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        [Import]
        public LocalizationService LocalizationService { get; set; }

        [Import]
        HostLayoutGroupsViewModel Parent { get; set; }

        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                SetProperty(ref id, value);
            }
        }

        [Required, MaxLength(45)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        public int DisplayOrder
        {
            get { return displayOrder; }
            set
            {
                SetProperty(ref displayOrder, value);
            }
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            switch (propertyName)
            {
                case "Name":
                    {

                        // The name comparison ignores case and excludes this proxy by reference,
                        // so only other groups in the parent list count as duplicates.
                        if (!string.IsNullOrWhiteSpace(Name) &&
                            Parent.Items
                                    .Where(x => string.Compare(x.Name, Name, true) == 0 && x != this)
                                    .Any())
                        {
                            AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                        }

                        // Only trailing whitespace is rejected. Blank values are left to Required.
                        if (!string.IsNullOrWhiteSpace(value as string) && Regex.IsMatch(value.ToString(), @"\s+$"))
                        {
                            AddError(propertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));
                        }

                        break;
                    }

            }
        }

        public HostLayoutGroup ToSource()
        {
            var result = new HostLayoutGroup()
            {
                Id = Id,
                Name = Name,
                DisplayOrder = DisplayOrder
            };

            // Each row converts itself through its own ToSource, and the results fill the new
            // entity's Layouts.
            result.Layouts.UnionWith(Items.Select(x => x.ToSource()));

            return result;
        }


        public void FromSource(HostLayoutGroup source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            Name = source.Name;
            Id = source.Id;
            DisplayOrder = source.DisplayOrder;

            // ToDictionary throws ArgumentException if two stored layouts share a HostId. The map
            // is used only to find hosts that have no layout yet.
            var layoutGroupLayoutsMap = source.Layouts.ToDictionary(x => x.HostId, y => y);
            var hosts = EntityLocator.Hosts
                .Select(x => x.Entity)
                .ToList();
            var groups = EntityLocator.HostGroups.ToList();

            // The rows are materialized into a list so that default rows can be appended below.
            var layouts = source.Layouts.Select(layout =>
            {
                var item = CompositionService.GetExportedValue<HostLayoutGroupLayoutViewModelProxy>();

                item.FromSource(layout);

                return item;

            })
              .ToList();

            // For a group created by the add command, source.Id is 0, so its new default rows get
            // HostLayoutGroupId 0.
            foreach (var host in EntityLocator.Hosts)
            {
                if (!layoutGroupLayoutsMap.ContainsKey(host.Value))
                {
                    var newLayout = CompositionService.GetExportedValue<HostLayoutGroupLayoutViewModelProxy>();

                    newLayout.Width = 64;
                    newLayout.Height = 64;
                    newLayout.HostId = host.Value;
                    newLayout.HostLayoutGroupId = source.Id;

                    layouts.Add(newLayout);
                }
            }

            // A stored layout whose host is not among the locator hosts gets none of these host
            // details.
            foreach (var host in hosts)
            {
                var hostLayout = layouts.SingleOrDefault(x => x.HostId == host.Id);
                if(hostLayout!=null)
                {
                    hostLayout.IsHostDeleted = host.IsDeleted;
                    hostLayout.HostGroupId = host.HostGroupId;
                    hostLayout.HostNumber = host.Number;
                    hostLayout.HostName= host.Name;

                    // HostGroupName stays null when the host has no group or the group id matches
                    // no locator entry.
                    if(host.HostGroupId.HasValue)
                    {
                        hostLayout.HostGroupName = groups
                        .Where(group => group.Value == host.HostGroupId.Value)
                        .FirstOrDefault()?.DisplayValue;
                    }
                }
            }

            InitFrom(layouts);

            ItemsView.SortDescriptions.Add(new SortDescription("HostName", ListSortDirection.Ascending));

        }

        /// <summary>
        /// Hides rows whose host is deleted. Any object that is not a layout row is hidden as well.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            var x = obj as HostLayoutGroupLayoutViewModelProxy;
            return x != null && !x.IsHostDeleted;
        }
    }
}
