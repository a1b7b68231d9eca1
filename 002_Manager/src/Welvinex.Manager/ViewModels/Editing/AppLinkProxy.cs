/*
 * Wraps one AppLink entity for editing. Every field has change notification. Caption and Url must
 * be non-empty with at most 255 characters, and Description may be empty but is capped at 255. The
 * constructor loads the entity through FromSource, and ToSource builds a new AppLink from the
 * current values, so edits never touch the original entity.
 */
using CoreLib;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
    public class AppLinkProxy : ValidateViewModelBase<IView>, ISourceConverter<AppLink>
    {
        /// <summary>
        /// The base receives null as its view.
        /// </summary>
        public AppLinkProxy(AppLink entity) : base(null)
        {
            FromSource(entity);
        }

        private int id;
        public int Id { get { return id; } set { SetProperty(ref id, value); } }

        private string caption;
        [Required(AllowEmptyStrings = false)]
        [StringLength(255)]
        public string Caption { get { return caption; } set { SetPropertyAndValidate(ref caption, value); } }
        private string description;
        [StringLength(255)]
        public string Description { get { return description; } set { SetPropertyAndValidate(ref description, value); } }
        private string url;
        [Required(AllowEmptyStrings = false)]
        [StringLength(255)]
        public string Url { get { return url; } set { SetPropertyAndValidate(ref url, value); } }
        private int displayOrder;
        public int DisplayOrder { get { return displayOrder; } set { SetProperty(ref displayOrder, value); } }

        private int appId;
        public int AppId { get { return appId; } set { SetProperty(ref appId, value); } }

        /// <summary>
        /// All six fields are copied, so a FromSource followed by ToSource reproduces the same
        /// values in a separate object.
        /// </summary>
        public AppLink ToSource()
        {
            var source = new AppLink();
            source.Id = Id;
            source.AppId = AppId;
            source.Caption = Caption;
            source.Url = Url;
            source.Description = Description;
            source.DisplayOrder = DisplayOrder;
            return source;
        }

        /// <summary>
        /// Assigns through the setters, so each field raises a notification, and Caption, Url and
        /// Description also go through SetPropertyAndValidate.
        /// </summary>
        public void FromSource(AppLink source)
        {
            Id = source.Id;
            AppId = source.AppId;
            Caption = source.Caption;
            DisplayOrder = source.DisplayOrder;
            Url = source.Url;
            Description = source.Description;
        }
    }
}
