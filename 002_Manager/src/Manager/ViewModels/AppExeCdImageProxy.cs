/*
 * Wraps a CD image entity as an editable tree item with validated properties. The constructor
 * copies the entity in through FromSource, each setter raises change notification (the annotated
 * string setters also run their data annotation checks), and ToSource builds a new entity from the
 * current values, so the proxy never writes back into the entity it was made from. Clone copies
 * the editable values into a new proxy but takes Id from a freshly constructed entity instead of
 * from this one.
 */
using System;

using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using SharedLib.Plugins;

using System.ComponentModel.DataAnnotations;

using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    public class AppExeCdImageProxy : TreeItemViewModelObservableItemList, ISourceConverter<AppExeCdImage>, IRemoveableItem, ICloneable
    {
        /// <summary>
        /// FromSource reads the entity's members directly, so a null entity throws a
        /// NullReferenceException here.
        /// </summary>
        public AppExeCdImageProxy(AppExeCdImage entity)
            : base("CD Image", false, null)
        {
            FromSource(entity);
        }

        public int Id
        {
            get;
            set;
        }

        private string path;
        [Required]
        [StringLength(255)]
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                SetPropertyAndValidate(ref path, value);
            }
        }

        private string mountOptions;
        [StringLength(255)]
        public string MountOptions
        {
            get
            {
                return mountOptions;
            }
            set
            {
                SetPropertyAndValidate(ref mountOptions, value);
            }
        }

        private string deviceId;
        /// <summary>
        /// Limited to 3 characters; null passes because StringLength treats null as valid and the
        /// property isn't Required.
        /// </summary>
        [StringLength(3)]
        public string DeviceId
        {
            get
            {
                return deviceId;
            }
            set
            {
                SetPropertyAndValidate(ref deviceId, value);
            }
        }

        private bool checkExitCode;
        public bool CheckExitCode
        {
            get
            {
                return checkExitCode;
            }
            set
            {
                // The property has no annotations, so it uses plain SetProperty with no validation
                // step.
                SetProperty(ref checkExitCode, value);
            }
        }

        public int AppExeId { get; set; }


        public AppExeCdImage ToSource()
        {
            AppExeCdImage cdImage = new AppExeCdImage();

            cdImage.Id = this.Id;
            cdImage.AppExeId = this.AppExeId;

            cdImage.CheckExitCode = this.checkExitCode;

            cdImage.DeviceId = this.deviceId;
            cdImage.MountOptions = this.mountOptions;
            cdImage.Path = this.path;

            return cdImage;
        }

        public void FromSource(AppExeCdImage source)
        {
            this.Id = source.Id;
            this.AppExeId = source.AppExeId;

            this.CheckExitCode = source.CheckExitCode;

            this.DeviceId = source.DeviceId;
            this.MountOptions = source.MountOptions;
            this.Path = source.Path;
        }

        /// <summary>
        /// AppExeId is copied but Id is not, so the clone keeps the Id of the new empty entity. The
        /// property initializers run after the constructor's FromSource, replacing the values it
        /// loaded from that empty entity.
        /// </summary>
        public object Clone()
        {
            return new AppExeCdImageProxy(new AppExeCdImage())
            {
                AppExeId = AppExeId,
                CheckExitCode = CheckExitCode,
                DeviceId = DeviceId,
                MountOptions = MountOptions,
                Path = Path
            };
        }
    }
}
