using System;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Base of the user view models: the values members and operators share.
    /// </summary>
    public abstract class UserViewModelBase : ValidateViewModelBase<NullView>
    {
        private int id;

        /// <summary>
        /// Gets or sets the id of the user.
        /// </summary>
        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        /// <summary>
        /// Gets or sets the id of the user, which its credential shares.
        /// </summary>
        public int UserId
        {
            get => Id;
            set => Id = value;
        }

        /// <summary>
        /// Fills the shared values from the user entity.
        /// </summary>
        protected void FromSourceBase(UserBase entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            Id = entity.Id;
        }

        /// <summary>
        /// Writes the shared values to the user entity.
        /// </summary>
        protected void ToSourceBase(UserBase entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            entity.Id = Id;
        }
    }
}
