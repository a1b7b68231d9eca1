/*
 * Holds one assistance request type's id, title, deleted flag and display order as bindable
 * properties. Title is validated against its Required and 45-character attributes through
 * SetPropertyAndValidate. The copy constructor and FromSource copy all four values from another
 * instance. ToSource returns a new instance with the same values, so two instances can exchange
 * values without sharing one object. Both constructors pass null as the view.
 */
using SharedLib;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using SharedLib.ViewModels;
using SharedLib.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// A view model representation of an assistance request type suitable for data binding
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssistanceRequestTypeViewModel : TrackModificationsViewModel<IView>, IDisplayOrder, ISourceConverter<AssistanceRequestTypeViewModel>
    {
        private Int32 id;
        private String title;
        private Boolean isDeleted;
        private Int32 displayOrder;

        /// <summary>
        /// FromSource reads source without a null check, so passing null here throws a
        /// NullReferenceException.
        /// </summary>
        public AssistanceRequestTypeViewModel(AssistanceRequestTypeViewModel source) : base(null)
        {
            FromSource(source);
        }

        internal AssistanceRequestTypeViewModel() : base(null)
        {
            
        }

        /// <summary>
        /// Gets and sets id
        /// </summary>
        public Int32 Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }
        
        [Required()]
        [MaxLength(45)]
        public string Title
        {
            get { return title; }
            // Only Title validates on assignment; the other setters raise change notification
            // only.
            set { SetPropertyAndValidate(ref title, value); }
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
            set { SetProperty(ref isDeleted, value); }
        }

        public int DisplayOrder
        {
            get { return displayOrder; }
            set { SetProperty(ref displayOrder, value); }
        }

        public void FromSource(AssistanceRequestTypeViewModel source)
        {
            Id = source.Id;
            Title = source.Title;
            IsDeleted = source.IsDeleted;
            DisplayOrder = source.DisplayOrder;
        }

        public AssistanceRequestTypeViewModel ToSource()
        {
            return new AssistanceRequestTypeViewModel()
            {
                Id = Id,
                Title = Title,
                IsDeleted = IsDeleted,
                DisplayOrder = DisplayOrder
            };
        }

    }
}
