/*
 * Lists the host layout groups and handles adding, removing and resetting them. The list counts as
 * modified when the base reports a change or when any group reports its own. New groups are loaded
 * from an empty entity and validated straight away. The list is never allowed to shrink below one
 * group.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;


namespace Manager.ViewModels
{
    [Export]
    public class HostLayoutGroupsViewModel : ItemsListViewModelBaseOfType<HostLayoutGroupViewModelProxy, SharedLib.Views.IView>
    {

        [ImportingConstructor]
        public HostLayoutGroupsViewModel(HostLayoutGroupsView view) : base(view)
        {
            IsTrackingModifications = true;
            IsUpdatingItemOrder = true;
        }

        [Import]
        LocalizationService LocalizationService { get; set; }

        [Import]
        CompositionService CompositionService { get; set; }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }




        public override bool HasModifications
        {
            get
            {
                return base.HasModifications ? true : Items.Any(x => x.HasModifications);
            }
        }

        /// <summary>
        /// Returns changed groups that were not added in this session, so new groups are not
        /// counted twice.
        /// </summary>
        public override IEnumerable<HostLayoutGroupViewModelProxy> GetModifiedNonAdded()
        {
            return Items.Where(x => x.HasModifications && !AddedItems.Contains(x));
        }

        protected override void OnAddCommand(object parameter)
        {
            var entity = new HostLayoutGroup();
            var proxy = CompositionService.GetExportedValue<HostLayoutGroupViewModelProxy>();
            // Loading from an empty entity still creates a 64×64 default row for every host,
            // because FromSource adds rows for hosts without a layout.
            proxy.FromSource(entity);
            Add(proxy);

            // Validating right after adding shows the Required error for the still-empty Name at
            // once.
            proxy.Validate();
        }

        protected override bool OnCanRemoveCommand(object parameter)
        {
            return base.OnCanRemoveCommand(parameter) && Items.Count > 1;
        }

        protected override void OnRemoveCommand(object parameter)
        {
            // The count is checked again here, so a removal that bypasses the can-execute check
            // still leaves at least one group.
            if (Items.Count > 1)
            {
                base.OnRemoveCommand(parameter);
            }

        }

        protected override void OnSelectedItemChangedCompleted(HostLayoutGroupViewModelProxy newItem, HostLayoutGroupViewModelProxy oldItem)
        {
            if (oldItem != null)
            {
                oldItem.ResetSelection();
            }
            base.OnSelectedItemChangedCompleted(newItem, oldItem);
        }

        protected override void OnResetModifications()
        {
            base.OnResetModifications();

            // Each group's own changes are reset too, since HasModifications also looks at the
            // groups. ToList iterates over a snapshot of the items.
            Items.ToList().ForEach(item =>
            {
                item.ResetModifications();
            });

        }
    }
}
