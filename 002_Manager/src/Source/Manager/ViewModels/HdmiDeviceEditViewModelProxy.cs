/*
 * Wraps one DeviceHdmi as a row in the HDMI device list, with no view attached. It holds Id, Name
 * and the required UniqueId, and keeps the wrapped entity in Entity so that an edit dialog can be
 * seeded from it.
 */
using SharedLib.Views;
using SharedLib.ViewModels;
using Welvinex.DAL.Entities;
using SharedLib;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{

    public class HdmiDeviceEditViewModelProxy : ValidateViewModelBase<IView>, ISourceConverter<DeviceHdmi>
    {
        private int id;
        private string name;
        private string uniqueId;

        public HdmiDeviceEditViewModelProxy(DeviceHdmi source) : base(null)
        {
            FromSource(source);
        }

        /// <summary>
        /// Leaves every field at its default and Entity null, and only code in this assembly can
        /// create such an empty row.
        /// </summary>
        internal HdmiDeviceEditViewModelProxy() : base(null)
        {

        }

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

        public DeviceHdmi Entity { get; internal set; }

        public void FromSource(DeviceHdmi source)
        {
            // Replaces Entity with the given object, so after an edit the row points at the entity
            // the dialog produced. A null source throws.
            this.Entity = source ?? throw new System.ArgumentNullException("source");

            this.Id = source.Id;
            this.Name = source.Name;
            this.UniqueId = source.UniqueId;
        }

        public DeviceHdmi ToSource()
        {
            return new DeviceHdmi()
            {
                Id = Id,
                Name = Name,
                UniqueId = UniqueId
            };
        }
    }

}
