/*
 * Holds the editable fields of an app entity for a tree item, with validation limits on title,
 * description, version and add date, and converts both ways with the entity. The mapping differs
 * in three places. A missing developer or publisher id is stored as 0 and written back as null.
 * The add date maps to CreatedTime. The image bytes are read from the entity but not written back
 * by ToSource. The constructor passes the title as the node text and then loads every field
 * through FromSource.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using System;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
    using App = Welvinex.DAL.Entities.App;

    public abstract class AppTreeItemViewModelBase : TreeItemViewModelObservableItemList, ISourceConverter<App>
    {
        private byte[] image;
        private string title;
        private string description;
        private string version;
        private int developerId;
        private int publisherId;
        private int ageRating;
        private bool isGettingImage;
        private DateTime? releaseDate;
        private DateTime addDate;

        public AppTreeItemViewModelBase(App app)
            : base(app.Title, false, null)
        {
            // FromSource is virtual, so a derived override runs here, before the derived
            // constructor body; overrides cannot rely on anything that body sets.
            this.FromSource(app);
        }

        public int Id
        {
            get;
            set;
        }

        [StringLength(255)]
        [Required]
        public string Title
        {
            get { return title; }
            set { SetPropertyAndValidate(ref title, value); }
        }

        [StringLength(65536)]
        public string Description
        {
            get { return description; }
            set { SetPropertyAndValidate(ref description, value); }
        }

        [StringLength(45)]
        public string Version
        {
            get { return version; }
            set { SetPropertyAndValidate(ref version, value); }
        }

        public int AppCategoryId
        {
            get;
            set;
        }

        public int DeveloperId
        {
            get { return developerId; }
            set { SetProperty(ref developerId, value); }
        }

        public int PublisherId
        {
            get { return publisherId; }
            set { SetProperty(ref publisherId, value); }
        }

        public DateTime? ReleaseDate
        {
            get { return releaseDate; }
            set { SetProperty(ref releaseDate, value); }
        }

        [DataType(DataType.DateTime)]
        [Required]
        public DateTime AddDate
        {
            get { return addDate; }
            set { SetPropertyAndValidate(ref addDate, value); }
        }

        public Guid Guid
        {
            get;
            set;
        }

        public AppOptionType Options
        {
            get;
            set;
        }

        public virtual int AgeRating
        {
            get { return ageRating; }
            set { SetProperty(ref ageRating, value); }
        }

        public byte[] Image
        {
            get { return image; }
            set { SetPropertyAndValidate(ref image, value); }
        }

        public bool IsGettingImage
        {
            get { return isGettingImage; }
            set { SetProperty(ref isGettingImage, value); }
        }

        public virtual App ToSource()
        {
            // Builds a new entity on each call. A developer or publisher id of 0 becomes null, so
            // an item loaded with a null id round-trips to null. Image, Name and IsGettingImage
            // are not carried over.
            App app = new App()
            {
                Id = Id,
                Title = Title,
                Description = Description,
                Version = Version,
                AppCategoryId = AppCategoryId,
                DeveloperId = DeveloperId == 0 ? null : (int?)DeveloperId,
                PublisherId = PublisherId == 0 ? null : (int?)PublisherId,
                AgeRating = AgeRating,
                ReleaseDate = ReleaseDate,
                CreatedTime = AddDate,
                Guid = Guid,
                Options = Options
            };

            return app;
        }

        public virtual void FromSource(App source)
        {
            this.Id = source.Id;
            this.ReleaseDate = source.ReleaseDate;
            this.AddDate = source.CreatedTime;
            this.Description = source.Description;
            this.Version = source.Version;
            this.AgeRating = source.AgeRating;
            this.Guid = source.Guid;
            this.Options = source.Options;
            this.AppCategoryId = source.AppCategoryId;
            this.Title = source.Title;
            // A missing image object leaves Image null instead of throwing; otherwise the byte
            // array itself is taken.
            this.Image = source.Image == null ? null : source.Image.Image;
            // 0 stands for no developer or publisher, matching the reverse mapping in ToSource.
            this.DeveloperId = source.DeveloperId == null ? 0 : source.DeveloperId.Value;
            this.PublisherId = source.PublisherId == null ? 0 : source.PublisherId.Value;
        }
    }
}
