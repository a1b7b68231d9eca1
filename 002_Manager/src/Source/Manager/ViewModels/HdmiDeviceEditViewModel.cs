/*
 * Backs the dialog that adds or edits one HDMI device. The constructor places the edit view in a
 * fixed-size dialog, FromSource loads an existing DeviceHdmi, and ToSource returns the edited
 * values as a fresh entity. UniqueId is required and, through AfterValidatePropery, must not match
 * another device in the imported HdmiDevicesViewModel list, ignoring case.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SharedLib.Views;
using System.Windows;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HdmiDeviceEditViewModel : DialogViewModelBase<IClosableView>, ISourceConverter<DeviceHdmi>
    {
        private int id;
        private string name;
        private string uniqueId;

        [ImportingConstructor]
        public HdmiDeviceEditViewModel(BaseDialog view) : base(view)
        {
            // The view comes from the global container rather than being injected, and the dialog
            // switches to manual sizing so that the fixed 400 by 150 size applies.
            view.Content = ImportComposer.Container.GetExportedValue<HdmiDeviceEditView>();
            view.SizeToContent = SizeToContent.Manual;
            view.Width = 400;
            view.Height = 150;
        }

        [Import]
        public HdmiDevicesViewModel Parent { get; set; }

        [Import]
        public LocalizationService LocalizationService { get; set; }


        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                SetProperty(ref id, value, "Id");
            }
        }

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

        [Required]
        public string UniqueId
        {
            get
            {
                return uniqueId;
            }
            set
            {
                SetPropertyAndValidate(ref uniqueId, value, "UniqueId");
            }
        }

        public DeviceHdmi Entity { get; set; }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);

            // Rejects a UniqueId that another list entry already uses, ignoring case, so "abc1"
            // clashes with "ABC1". The entry whose Entity is this dialog's Entity is skipped,
            // which keeps an edited device from clashing with itself. A new device has a null
            // Entity and is checked against every entry that holds one.
            if (propertyName == "UniqueId" && Parent.Items.Where(x => string.Compare(x.UniqueId, UniqueId, true) == 0 && x.Entity != this.Entity).Any())
            {
                AddError(propertyName, LocalizationService.Loc("VE_SERIAL_USED"));
            }
        }

        public void FromSource(DeviceHdmi source)
        {
            // Entity is assigned before the properties, so the duplicate check already excludes
            // this device when UniqueId is set. A null source throws.
            this.Entity = source ?? throw new System.ArgumentNullException("source");

            this.Id = source.Id;
            this.Name = source.Name;
            this.UniqueId = source.UniqueId;
        }

        public DeviceHdmi ToSource()
        {
            // Only Id, Name and UniqueId are carried over into a new object, and Entity is left
            // untouched.
            return new DeviceHdmi()
            {
                Id = Id,
                Name = Name,
                UniqueId = UniqueId
            };
        }
    }

}
