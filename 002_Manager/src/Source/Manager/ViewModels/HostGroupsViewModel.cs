/*
 * Manages the host group list, with rows sorted by name. Add and edit each open a
 * HostGroupEditViewModel dialog, and only when it returns true is the result stored as a
 * HostGroupEditViewModelProxy row.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    public class HostGroupsViewModel : ItemsListViewModelBase<HostGroupEditViewModelProxy, IView>, IPartImportsSatisfiedNotification
    {
        private DayOfWeek firstDayOfWeek;

        [ImportingConstructor]
        public HostGroupsViewModel(HostGroupsView view)
            : base(view)
        {
            IsTrackingModifications = true;
        }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        [Import]
        CompositionService CompositionService { get; set; }

        public DayOfWeek FirstDayOfWeek
        {
            get
            {
                return firstDayOfWeek;
            }
            set
            {
                SetProperty(ref firstDayOfWeek, value, "FirstDayOfWeek");
            }
        }

        protected override void OnAddCommand(object parameter)
        {
            var hostGroupEditVM = CompositionService.GetExportedValue<HostGroupEditViewModel>();
            // The dialog starts from a blank HostGroup, so its fields begin at the entity's
            // defaults. It is validated at once so that required fields can show errors before any
            // input.
            hostGroupEditVM.FromSource(new HostGroup());
            hostGroupEditVM.Validate();

            bool? result = hostGroupEditVM.ShowDialog();

            if (result == true)
            {
                var modifiedHostGroup = new HostGroupEditViewModelProxy(hostGroupEditVM.ToSource());

                this.Add(modifiedHostGroup);
            }
        }

        protected override void OnEditCommand(object parameter)
        {
            var group = this.SelectedItem;
            var vm = CompositionService.GetExportedValue<HostGroupEditViewModel>();
            // After a successful edit the row is reloaded from the new entity, so its Entity
            // refers to the dialog's result instead of the original object.
            vm.FromSource(group.Entity);
            vm.Validate();

            var result = vm.ShowDialog();

            if (result == true)
            {
                var source = vm.ToSource();
                group.FromSource(source);
            }
        }

        public void OnImportsSatisfied()
        {
            // Adds an ascending sort on Name to the list view once MEF has satisfied the imports.
            ItemsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
    }
}
