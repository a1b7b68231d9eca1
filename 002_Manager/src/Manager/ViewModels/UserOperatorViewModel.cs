/*
 * Maps a UserOperator entity to and from bindable properties, with the salt and password carried
 * in a nested UserCredential. UserOperatorViewModel is the concrete type: it rejects a null entity
 * and loads it through FromSource.
 */
using System;
using Welvinex;
using Welvinex.DAL.Entities;
using SharedLib;

namespace Manager.ViewModels
{
    public class UserOperatorViewModel : UserOperatorViewModelBase
    {
        public UserOperatorViewModel(UserOperator entity)
        {
            if (entity == null)
            {
                throw new System.ArgumentNullException(nameof(entity));
            }
            FromSource(entity);
        }
    }

    public abstract class UserOperatorViewModelBase : UserViewModelBase, ISourceConverter<UserOperator>, IManagerUserOperatorViewModel
    {
        private byte[] salt;
        private byte[] password;
        private string username;
        private string email;
        private ShiftOption shiftOptions;

        public string UserName
        {
            get => username;
            set => SetProperty(ref username, value);
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public byte[] Salt
        {
            get => salt;
            set => SetProperty(ref salt, value);
        }

        public byte[] Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public ShiftOption ShiftOptions
        {
            get => shiftOptions;
            set => SetProperty(ref shiftOptions, value);
        }

        public virtual UserOperator ToSource()
        {
            // A UserCredential is created every time, keyed by UserId, even when Salt and Password
            // are null.
            var entity = new UserOperator()
            {
                UserCredential = new UserCredential()
                {
                    Id = UserId,
                    Password = Password,
                    Salt = Salt
                },
                Username = UserName,
                Email = Email,
                ShiftOptions = ShiftOptions
            };
            ToSourceBase(entity);
            return entity;
        }

        public virtual void FromSource(UserOperator entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            UserName = entity.Username;
            Email = entity.Email;
            ShiftOptions = entity.ShiftOptions;
            // Without a credential, Salt and Password keep whatever values they already held.
            if (entity.UserCredential != null)
            {
                Salt = entity.UserCredential.Salt;
                Password = entity.UserCredential.Password;
            }
            FromSourceBase(entity);
        }

        /// <summary>
        /// All fields stay at their defaults until FromSource is called.
        /// </summary>
        protected UserOperatorViewModelBase()
        {
        }
    }
}
