/*
 * Backs the dialog that adds or edits one host, which Type makes either a computer or an endpoint.
 * FromSource loads a Host into the properties, and ToSource builds a new HostComputer or
 * HostEndpoint from them while syncing the single HDMI device link kept in Devices. Several
 * validation rules depend on Type, so changing Type re-runs validation. Icons are added and
 * deleted through commands that record each change in the icon locator and in the imported
 * HostsEditViewModel's added and removed icon lists.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Microsoft.Win32;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SharedLib.Views;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Manager.Views;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostEditViewModel : DialogViewModelBase<IClosableView>, ISourceConverter<Host>
    {
        /// <summary>
        /// New hosts default to endpoint, so HostName and MacAddress start out exempt from their
        /// checks.
        /// </summary>
        private HostType type = HostType.HostEndpoint;
        private int id;
        private int number;
        private int? groupId;
        private int? hdmiDeviceId;
        private IconViewModel icon;
        private string hostName;
        private string macAddress;
        private HostState state;
        private int maximumUsers;
        private string name;
        private SkinInterfaces.IExecutionChangedAwareCommand addIconCommand;
        private SkinInterfaces.IExecutionChangedAwareCommand deleteIconCommand;
        private Dictionary<HostType, string> hostTypes = new Dictionary<HostType, string>();

        /// <summary>
        /// Link rows between this host and devices. ToSource creates, repoints or clears these rows
        /// to follow HdmiDeviceId and passes only the first one to the host.
        /// </summary>
        [IgnorePropertyModification]
        public List<DeviceHostViewModel> Devices { get; set; } = new List<DeviceHostViewModel>();

        [ImportingConstructor]
        public HostEditViewModel(BaseDialog dialog, HostEditView view)
            : base(dialog)
        {
            dialog.Content = view;
        }

        [Import]
        public LocalizationService LocalizationService { get; protected set; }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        [Import]
        public HostsEditViewModel Parent { get; set; }

        public int Id
        {
            get
            {
                return id;
            }
            protected set
            {
                SetProperty(ref id, value, "Id");
            }
        }

        /// <summary>
        /// Inclusive range, so 0 and 999 are both accepted.
        /// </summary>
        [Range(0, 999)]
        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                SetPropertyAndValidate(ref number, value, "Number");
            }
        }

        [StringLength(25)]
        [Required]
        public string HostName
        {
            get
            {
                return hostName;
            }
            set
            {
                SetPropertyAndValidate(ref hostName, value, "HostName");
            }
        }

        [StringLength(45)]
        [Required]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyAndValidate(ref name, value, "Name");
            }
        }

        /// <summary>
        /// Requires six uppercase hex pairs, with a colon or hyphen after each of the first five.
        /// "00:1A:2B:3C:4D:5E" matches, and so does the mixed "00-1A:2B-3C:4D-5E", but lowercase
        /// "00:1a:2b:3c:4d:5e" does not.
        /// </summary>
        [RegularExpression("^([0-9A-F]{2}[:-]){5}([0-9A-F]{2})$")]
        [Required]
        public string MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                SetPropertyAndValidate(ref macAddress, value, "MacAddress");
            }
        }

        /// <summary>
        /// At least one user is required, but AfterValidatePropery drops this check for computers.
        /// </summary>
        [Range(1, 999)]
        public int MaximumUsers
        {
            get
            {
                return maximumUsers;
            }
            set
            {
                SetPropertyAndValidate(ref maximumUsers, value, "MaximumUsers");
            }
        }

        public int? HostGroupId
        {
            get
            {
                return groupId;
            }
            set
            {
                SetProperty(ref groupId, value, "HostGroupId");
            }
        }

        public int? HdmiDeviceId
        {
            get
            {
                return hdmiDeviceId;
            }
            set
            {
                SetProperty(ref hdmiDeviceId, value, "HdmiDeviceId");
            }
        }

        public HostState State
        {
            get
            {
                return state;
            }
            set
            {
                SetProperty(ref state, value, "State");
            }
        }

        public IconViewModel Icon
        {
            get
            {
                return icon;
            }
            set
            {
                SetProperty(ref icon, value, "Icon");
            }
        }

        public HostType Type
        {
            get
            {
                return type;
            }
            set
            {
                SetProperty(ref type, value, "Type");
                // The rules for HostName, MacAddress and MaximumUsers depend on Type, so
                // everything is validated again after a switch and the command states are
                // refreshed.
                Validate();
                ResetCommands();
            }
        }

        public bool IsAddingNew { get; set; }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            // Endpoints have no host name, so errors recorded for HostName are removed and the
            // extra checks are skipped.
            if (propertyName == "HostName")
            {
                if (Type == HostType.HostEndpoint)
                {
                    RemoveError(propertyName);
                    return;
                }

                // A value that ends in whitespace, such as "PC01 ", is rejected. The DNS check
                // below can add a second error for the same value.
                if (value != null && System.Text.RegularExpressions.Regex.IsMatch(value.ToString(), "\\s+$"))
                {
                    AddError(propertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));
                }

                // Uri.CheckHostName returns Unknown for a string that is neither a valid DNS name
                // nor an IP address.
                if (value != null && Uri.CheckHostName(hostName) == UriHostNameType.Unknown)
                {
                    AddError(propertyName, LocalizationService.Loc("VE_INVALID_HOST_NAME"));
                }
            }
            else if (propertyName == "MacAddress")
            {
                if (Type == HostType.HostEndpoint)
                {
                    RemoveError(propertyName);
                    return;
                }
            }
            else if (propertyName == "MaximumUsers")
            {
                // Computers carry no user limit, so errors on MaximumUsers are removed for them.
                if (Type == HostType.HostComputer)
                {
                    RemoveError(propertyName);
                    return;
                }
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            // A change of Icon alters whether DeleteIconCommand can run, so the command states are
            // refreshed.
            if (args.PropertyName == "Icon")
            {
                ResetCommands();
            }
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            AddIconCommand?.RaiseCanExecuteChanged();
            DeleteIconCommand?.RaiseCanExecuteChanged();
        }

        public IExecutionChangedAwareCommand AddIconCommand
        {
            get
            {
                if (addIconCommand == null)
                {
                    // The command is created on first access and then reused, and adding an icon
                    // is always allowed.
                    addIconCommand = new SkinInterfaces.SimpleCommand<object, object>(obj => OnCanAddIconCommand(obj), obj => OnAddIconCommand(obj));
                }

                return addIconCommand;
            }
        }

        public IExecutionChangedAwareCommand DeleteIconCommand
        {
            get
            {
                if (deleteIconCommand == null)
                {
                    deleteIconCommand = new SkinInterfaces.SimpleCommand<object, object>(obj => OnCanDeleteIcon(obj), obj => OnDeleteIcon(obj));
                }

                return deleteIconCommand;
            }
        }

        private bool OnCanAddIconCommand(object param)
        {
            return true;
        }

        private void OnAddIconCommand(object param)
        {
            var dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "Image files (*.png;*.jpeg)|*.png;*.jpeg;*.jpg;*.bmp|All files (*.*)|*.*";
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                // The whole chosen file is read into memory and stored as the icon image. A file
                // picked through "All files" is read the same way as an image.
                byte[] bytes = System.IO.File.ReadAllBytes(dialog.FileName);
                var icon = new Icon()
                {
                    Image = bytes
                };

                var newIcon = new IconViewModel(icon);

                // The new icon goes into the locator's icon list and the parent's AddedIcons,
                // which lets a later delete tell it apart from icons that already existed.
                EntityLocator.Icons.Add(newIcon);
                Parent.AddedIcons.Add(newIcon);

                Icon = newIcon;
            }
        }

        public bool OnCanDeleteIcon(object param)
        {
            // Delete can run only while an icon is set.
            return Icon != null;
        }

        private void OnDeleteIcon(object param)
        {
            var currentIcon = Icon;

            EntityLocator.Icons.Remove(currentIcon);

            // An icon found in AddedIcons is simply dropped from that list. Only an icon that was
            // not added there is queued in RemovedIcons.
            if (!Parent.AddedIcons.Remove(currentIcon))
            {
                Parent.RemovedIcons.Add(currentIcon);
            }

            // Every parent item that references the deleted icon has its Icon cleared. ToList
            // collects the matches so that List.ForEach can run over them.
            Parent
                .Items
                .OfType<IHostIconReference>()
                .Where(x => x.Icon == currentIcon)
                .ToList()
                .ForEach(h => h.Icon = null);

            // Clearing Icon goes through the Icon change handling above, so DeleteIconCommand is
            // re-evaluated and now reports false.
            Icon = null;
        }

        public Host ToSource()
        {
            Host host = null;

            // Only the fields of the chosen type are copied: a computer gets its MAC address and
            // host name, and an endpoint gets its user limit.
            if (Type == HostType.HostComputer)
            {
                host = new HostComputer()
                {
                    MACAddress = MacAddress,
                    Hostname = HostName
                };
            }
            else if (Type == HostType.HostEndpoint)
            {
                host = new HostEndpoint()
                {
                    MaximumUsers = MaximumUsers
                };
            }

            host.Id = Id;
            host.Number = Number;
            host.Name = Name;
            host.HostGroupId = HostGroupId;

            // Keeps a single device link. An existing first row is reused and repointed, a new row
            // is made with the host's Id when there is none, and a null HdmiDeviceId clears all
            // rows. For example, if Devices holds {Id 5, HostId 3, DeviceId 7} and HdmiDeviceId is
            // 9, that row becomes DeviceId 9 and the host gets a DeviceHost with Id 5, HostId 3
            // and DeviceId 9.
            var device = Devices.FirstOrDefault();

            if (HdmiDeviceId != null)
            {
                if (device == null)
                {
                    device = new DeviceHostViewModel()
                    {
                        HostId = host.Id,
                        DeviceId = HdmiDeviceId.Value
                    };

                    Devices.Add(device);
                }
                else
                {
                    device.DeviceId = HdmiDeviceId.Value;
                }
            }
            else
            {
                device = null;
                Devices.Clear();
            }

            // After this clear the host ends up with either zero or one DeviceHost.
            host.Devices.Clear();

            if (device != null)
            {
                host.Devices.Add(new DeviceHost()
                {
                    Id = device.Id,
                    HostId = device.HostId,
                    DeviceId = device.DeviceId
                });
            }

            host.State = State;

            return host;
        }

        public void FromSource(Host source)
        {
            Id = source.Id;
            Name = source.Name;
            Number = source.Number;
            HostGroupId = source.HostGroupId;
            // Device links are copied into new rows. The cast to int? makes an empty list yield a
            // null HdmiDeviceId instead of 0.
            Devices = source.Devices.Select(a => new DeviceHostViewModel { Id = a.Id, HostId = a.HostId, DeviceId = a.DeviceId }).ToList();
            HdmiDeviceId = Devices.Select(a => (int?)a.DeviceId).FirstOrDefault();
            State = source.State;

            // Type is set before the type-specific values, so MacAddress and HostName are already
            // validated under computer rules when they are assigned.
            if (source is HostComputer computer)
            {
                Type = HostType.HostComputer;
                MacAddress = computer.MACAddress;
                HostName = computer.Hostname;
            }

            if (source is HostEndpoint endpoint)
            {
                Type = HostType.HostEndpoint;
                MaximumUsers = endpoint.MaximumUsers;
            }
        }
    }
}
