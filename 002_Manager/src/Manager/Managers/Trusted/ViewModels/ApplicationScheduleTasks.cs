/*
 * Edits the task setup of one executable: a list of task definitions plus four activation slots,
 * each holding links to chosen tasks. AppExeTaskEditViewModel holds the definitions as
 * TaskBaseEditViewModelProxy items and creates or edits them through a TaskBaseEditDialogViewModel
 * taken from the import container. Each slot is an AppExeTaskAppExeEditViewModel that adds one
 * AppExeTaskProxy per definition selected in the parent list, pointing at that definition by
 * reference. Removing a definition also removes every link to it in all executables of the
 * enclosing list. Modification state combines the parent with its four slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using SharedLib.Plugins;
using Welvinex;
using Welvinex.DAL.Entities;
using CoreLib;
using System.Windows;

namespace Manager.ViewModels
{
    public class AppExeTaskEditViewModel : TreeItemViewModelObservableItemList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppExeTaskEditViewModel"/> class.
        /// </summary>
        public AppExeTaskEditViewModel() : base("Tasks", false)
        {
            // Turns on change tracking so that HasModifications below reflects edits to the
            // definition list.
            IsTrackingModifications = true;
        }

        /// <summary>
        /// Excluded from modification tracking, so picking a task type for the next add does not
        /// count as an edit. OnAddCommand passes this value to the dialog.
        /// </summary>
        [IgnorePropertyModification]
        public TaskType CurrentType
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }
        private TaskType type;

        /// <summary>
        /// Slot for PreLaunch tasks, created on first read and cached in startupTasks. Every read
        /// therefore returns the same instance that ChildModels holds.
        /// </summary>
        public AppExeTaskAppExeEditViewModel PreLaunch
        {
            get
            {
                if (startupTasks == null)
                {
                    startupTasks = new AppExeTaskAppExeEditViewModel(this, ExecutableTaskActivationType.PreLaunch);
                }
                return startupTasks;
            }
        }
        private AppExeTaskAppExeEditViewModel startupTasks;

        /// <summary>
        /// Slot for PreDeploy tasks, created once and cached in shutdownTasks.
        /// </summary>
        public AppExeTaskAppExeEditViewModel PreDeploy
        {
            get
            {
                if (shutdownTasks == null)
                {
                    shutdownTasks = new AppExeTaskAppExeEditViewModel(this, ExecutableTaskActivationType.PreDeploy);
                }
                return shutdownTasks;
            }
        }
        private AppExeTaskAppExeEditViewModel shutdownTasks;

        /// <summary>
        /// Slot for PreLicenseManagment tasks, created once and cached in loginTasks.
        /// </summary>
        public AppExeTaskAppExeEditViewModel PreLicenseManagment
        {
            get
            {
                if (loginTasks == null)
                {
                    loginTasks = new AppExeTaskAppExeEditViewModel(this, ExecutableTaskActivationType.PreLicenseManagment);
                }
                return loginTasks;
            }
        }
        private AppExeTaskAppExeEditViewModel loginTasks;

        /// <summary>
        /// Slot for PostSessionTermination tasks, created once and cached in logoutTasks.
        /// </summary>
        public AppExeTaskAppExeEditViewModel PostTermination
        {
            get
            {
                if (logoutTasks == null)
                {
                    logoutTasks = new AppExeTaskAppExeEditViewModel(this, ExecutableTaskActivationType.PostSessionTermination);
                }
                return logoutTasks;
            }
        }
        private AppExeTaskAppExeEditViewModel logoutTasks;

        /// <summary>
        /// Fixed list of the four slots, built once on first read, in the order PreLaunch,
        /// PreDeploy, PreLicenseManagment, PostTermination.
        /// </summary>
        public List<AppExeTaskAppExeEditViewModel> ChildModels
        {
            get
            {
                if (clientTasks == null)
                {
                    clientTasks = new List<AppExeTaskAppExeEditViewModel>();
                    clientTasks.Add(PreLaunch);
                    clientTasks.Add(PreDeploy);
                    clientTasks.Add(PreLicenseManagment);
                    // clientTasks is already assigned at this point, so reading ChildModels here
                    // returns the same list and does not build a new one.
                    ChildModels.Add(PostTermination);
                }
                return clientTasks;
            }
        }
        private List<AppExeTaskAppExeEditViewModel> clientTasks;
        
        /// <inheritdoc />
        protected override bool OnCanAddCommand(object parameter)
        {
            // Adding a task definition is always allowed.
            return true;
        }

        /// <inheritdoc />
        protected override void OnAddCommand(object parameter)
        {
            // The dialog receives all current definitions as ValidateList so it can check the new
            // one against them, and it receives CurrentType as the kind to create. The converted
            // proxy is added only when ShowDialog returns true; false or null discards it.
            var temp = ImportComposer.Container.GetExportedValue<TaskBaseEditDialogViewModel>();
            temp.ValidateList = this.ItemsOfType<TaskBaseEditViewModelProxy>();
            temp.Type = CurrentType;
            temp.Validate();
            if (temp.ShowDialog() == true)
            {
                var proxy = temp.ToSource();
                this.Add(proxy);
            }
        }

        /// <inheritdoc />
        protected override void OnEditCommand(object parameter)
        {
            // Fills a dialog from the selected definition. On acceptance the result is copied into
            // the existing proxy with FromSource instead of replacing it, so every
            // AppExeTaskProxy.Proxy reference keeps pointing at the edited object.
            var proxy = this.SelectedItemOfType<TaskBaseEditViewModelProxy>();
            var temp = ImportComposer.Container.GetExportedValue<TaskBaseEditDialogViewModel>();
            temp.ValidateList = this.ItemsOfType<TaskBaseEditViewModelProxy>();
            temp.Proxy = proxy;
            temp.FromSource(proxy);
            temp.Validate();
            if (temp.ShowDialog() == true)
            {
                var tempProxy = temp.ToSource();
                proxy.FromSource(tempProxy.ToSource());
            }
        }

        /// <inheritdoc />
        protected override void OnRemoveCommand(object parameter)
        {
            // ToList copies the selection before removals change it. For each removed definition,
            // every executable under the grandparent list is scanned, and in each of its four
            // slots the links whose Proxy is that exact instance are removed.
            this.SelectedItemsOfType<TaskBaseEditViewModelProxy>().ToList().ForEach(removedTask => 
            {
                this.Remove(removedTask);

                ((this.Parent as AppExeEditTreeItemViewModel).Parent as AppExeEditListTreeItemViewModel).ItemsOfType<AppExeEditTreeItemViewModel>().ToList().ForEach(exeProxy => 
                {
                    exeProxy.Tasks.ChildModels.ToList().ForEach(e => 
                    {
                        e.ItemsOfType<AppExeTaskProxy>().Where(y => y.Proxy == removedTask).ToList().ForEach(d => 
                        {
                            e.Remove(d);
                        });
                    });
                });
            });
        }

        /// <inheritdoc />
        protected override void GetTypes()
        {
            // Offers only TaskType values that carry CanUserAssignAttribute with Assignable true,
            // each mapped to localized display text. If anything in the try block throws, such as
            // resolving the localization service, the same filter is rebuilt using each value's
            // enum description as the text.
            try
            {
                var localizationService = ImportComposer.Container.GetExportedValue<Services.ILocalizationService>();
                this.ItemTypes = typeof(TaskType).GetEnumValues().OfType<Enum>().Where(e => e.HasCustomAttribute<CanUserAssignAttribute>() &&
                    e.GetAttributeOfType<CanUserAssignAttribute>().Assignable == true).ToDictionary(x => x, x => localizationService.Loc(x));
            }
            catch
            {
                this.ItemTypes = typeof(TaskType).GetEnumValues().OfType<Enum>().Where(e => e.HasCustomAttribute<CanUserAssignAttribute>() &&
                    e.GetAttributeOfType<CanUserAssignAttribute>().Assignable == true).ToDictionary(x => x, x => x.GetEnumDescription());
            }
        }

        /// <summary>
        /// True when the base reports changes or when any of the four slots does, so adding or
        /// removing a link in a slot marks the whole editor as modified.
        /// </summary>
        public override bool HasModifications
        {
            get
            {
                if (!base.HasModifications)
                {
                    return this.ChildModels.Any(x => x.HasModifications);
                }

                return true;
            }
        }

        /// <summary>
        /// Clears tracking on the base and on all four slots, keeping it in step with
        /// HasModifications.
        /// </summary>
        protected override void OnResetModifications()
        {
            base.OnResetModifications();

            this.ChildModels.ForEach(x => x.ResetModifications());
        }
    }

    /// <summary>
    /// One activation slot: a list of AppExeTaskProxy links that all share the Activation given to
    /// the constructor. Its add command depends on the parent's selection.
    /// </summary>
    public class AppExeTaskAppExeEditViewModel : ItemsListViewModelBase<IView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppExeTaskAppExeEditViewModel"/> class.
        /// </summary>
        public AppExeTaskAppExeEditViewModel(AppExeTaskEditViewModel parent, ExecutableTaskActivationType activation)
        {
            // A parent is required because the slot reads the parent's selection when adding and
            // subscribes to the parent's SelectedChanged event.
            if (parent == null)
                throw new ArgumentNullException();

            this.IsTrackingModifications = true;
            this.Activation = activation;
            this.Parent = parent;
            // Commands are re-evaluated on every parent selection change, which keeps
            // OnCanAddCommand current.
            this.Parent.SelectedChanged += OnParentSelectedChanged;
        }
        
        private AppExeTaskEditViewModel Parent { get; set; }

        public ExecutableTaskActivationType Activation { get; private set; }

        /// <inheritdoc />
        protected override bool OnCanAddCommand(object parameter)
        {
            // Adding is possible only while at least one task definition is selected in the
            // parent.
            return this.Parent.IsItemsSelected;
        }

        /// <inheritdoc />
        protected override void OnAddCommand(object parameter)
        {
            // Creates one enabled link per selected definition, tagged with this slot's
            // activation. Id, UseOrder and AppExeId keep their default of 0.
            this.Parent.SelectedItemsOfType<TaskBaseEditViewModelProxy>().ToList().ForEach(x => 
            {
                this.Add(new AppExeTaskProxy()
                {
                    Proxy = x,
                    IsEnabled = true,
                    Activation = this.Activation,
                });
            });
        }

        private void OnParentSelectedChanged(object sender, SelectedChangeEventArgs<object> e)
        {
            this.ResetCommands();
        }
    }

    /// <summary>
    /// Link between an executable and a task definition for one activation, converted to and from
    /// the AppExeTask entity.
    /// </summary>
    public class AppExeTaskProxy : PropertyChangedBase, ISourceConverter<AppExeTask>, ICloneable
    {
        public AppExeTaskProxy()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppExeTaskProxy"/> class.
        /// </summary>
        public AppExeTaskProxy(AppExeTask entity)
        {
            FromSource(entity);
        }

        private int id;
        /// <summary>
        /// Mapped from <see cref="AppExeTask.Id"/>.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private ExecutableTaskActivationType activation;
        /// <summary>
        /// Mapped from <see cref="AppExeTask.Activation"/>.
        /// </summary>
        public ExecutableTaskActivationType Activation
        {
            get { return activation; }
            set { SetProperty(ref activation, value); }
        }

        private int userOrder;
        /// <summary>
        /// Mapped from <see cref="AppExeTask.UseOrder"/>.
        /// </summary>
        public int UseOrder
        {
            get { return userOrder; }
            set { SetProperty(ref userOrder, value); }
        }

        private bool isEnabled;
        /// <summary>
        /// Mapped from <see cref="AppExeTask.IsEnabled"/>.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        private int appExeId;
        /// <summary>
        /// Mapped from <see cref="AppExeTask.AppExeId"/>.
        /// </summary>
        public int AppExeId
        {
            get { return appExeId; }
            set { SetProperty(ref appExeId, value); }
        }

        private int taskBaseId;
        /// <summary>
        /// Mapped from <see cref="AppExeTask.TaskBaseId"/>.
        /// </summary>
        public int TaskBaseId
        {
            get { return taskBaseId; }
            set { SetProperty(ref taskBaseId, value); }
        }

        private TaskBaseEditViewModelProxy proxy;
        /// <summary>
        /// Holds the linked definition by reference, and removal in AppExeTaskEditViewModel matches
        /// links by that reference. Excluded from modification tracking.
        /// </summary>
        [IgnorePropertyModification]
        public TaskBaseEditViewModelProxy Proxy
        {
            get { return proxy; }
            set { SetProperty(ref proxy, value); }
        }
        /// <summary>
        /// TaskBaseId is taken from Proxy.Id, not from the TaskBaseId property, so Proxy must be
        /// set before conversion.
        /// </summary>
        public AppExeTask ToSource()
        {
            return new AppExeTask()
            {
                Id = this.Id,
                AppExeId = this.AppExeId,
                Activation = this.Activation,
                UseOrder = this.UseOrder,
                IsEnabled = this.IsEnabled,
                TaskBaseId = this.Proxy.Id,
            };
        }

        /// <summary>
        /// Copies only scalar fields and does not set Proxy. The caller must attach the matching
        /// definition before ToSource is used.
        /// </summary>
        public void FromSource(AppExeTask source)
        {
            this.Id = source.Id;
            this.TaskBaseId = source.TaskBaseId;
            this.AppExeId = source.AppExeId;
            this.UseOrder = source.UseOrder;
            this.IsEnabled = source.IsEnabled;
            this.Activation = source.Activation;
        }

        /// <summary>
        /// The copy shares the same Proxy instance and leaves Id at its default of 0.
        /// </summary>
        public object Clone()
        {
            return new AppExeTaskProxy()
            {
                Proxy = this.Proxy,
                TaskBaseId = this.TaskBaseId,
                AppExeId = this.AppExeId,
                UseOrder = this.UseOrder,
                IsEnabled = this.IsEnabled,
                Activation = this.Activation,
            };
        }
    }
}
