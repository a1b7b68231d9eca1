using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
    /// <summary>
    /// A view model representation of Attribute suitable for data binding
    /// </summary>
    public class AttributeViewModel : ValidateViewModelBase<NullView>, ISourceConverter<Welvinex.DAL.Entities.Attribute>
    {
        #region Fields
        private String name;
        private String friendlyName;
        private Int32 id;
        #endregion
        #region Constructor(s)
        /// <summary>
        /// Creates a blank attribute: Id is 0 and both names are null until they are set.
        /// </summary>
        public AttributeViewModel()
        {

        }
        public AttributeViewModel(Welvinex.DAL.Entities.Attribute source)
        {
            FromSource(source);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets and sets id
        /// </summary>
        public Int32 Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }
        /// <summary>
        /// Gets and sets name
        /// </summary>
        [StringLength(45), System.ComponentModel.DataAnnotations.Required()]
        public String Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }
        /// <summary>
        /// Gets and sets friendly name
        /// </summary>
        [StringLength(45)]
        public String FriendlyName
        {
            get { return friendlyName; }
            set { SetPropertyAndValidate(ref friendlyName, value); }
        }
        #endregion
        #region Method(s)
        /// <summary>
        /// Sets values from Attribute source
        /// </summary>
        /// <param name="source">An Attribute from which to set values</param>
        public void FromSource(Welvinex.DAL.Entities.Attribute source)
        {
            // A null source is rejected before any property is changed, so a failed call leaves
            // the current values intact.
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            Id = source.Id;
            FriendlyName = source.FriendlyName;
            Name = source.Name;
        }
        /// <summary>
        /// Gets an Attribute entity from the vm
        /// </summary>
        /// <returns></returns>
        public Welvinex.DAL.Entities.Attribute ToSource()
        {
            // Only Id, Name and FriendlyName are carried over; any other member of the new entity
            // keeps its default value.
            var entity = new Welvinex.DAL.Entities.Attribute();
            entity.Id = Id;
            entity.Name = Name;
            entity.FriendlyName = FriendlyName;
            return entity;
        }
        #endregion
    }
}
