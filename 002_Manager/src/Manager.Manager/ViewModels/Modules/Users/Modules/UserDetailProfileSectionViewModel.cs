/*
 * Holds the editable profile of one user for the user detail screen. FromSource loads it from a
 * UserMember entity, and ToSource turns it back into a new entity. Data annotations on the
 * properties give the per-field rules. AfterValidatePropery adds checks that compare user name,
 * email, identification and mobile against every other user exposed by Locator. The section module
 * that owns this view model supplies UpdateCommand and sets the claim flags after FromSource, and
 * OnResetCommands re-queries that command so its can-execute rule, which reads IsValid and
 * IsDeleted, is evaluated again.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    class UserDetailProfileSectionViewModel : ValidateViewModelBase<UserDetailProfileView>
    {
        #region Import Properties

        [Import]
        IUserViewModelLocator Locator { get; set; }

        [Import(typeof(IViewModelLocator<UserGroupViewModel>))]
        public IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        [Import]
        public LocalizationService LocalizationService { get; set; }

        #endregion Import Properties

        #region Properties

        /// <summary>
        /// The permission flags start as true and are overwritten by the owning module when a user
        /// is loaded; of the three, only HasChangeUsernameClaim has a public setter.
        /// </summary>
        bool hasEditUserGroupClaim = true;
        bool hasEditUserClaim = true;
        bool hasChangeUsernameClaim = true;

        public bool HasEditUserGroupClaim
        {
            get => hasEditUserGroupClaim;
            internal set => this.SetProperty(ref hasEditUserGroupClaim, value);
        }
        public bool HasEditUserClaim
        {
            get => hasEditUserClaim;
            internal set => this.SetProperty(ref hasEditUserClaim, value);
        }
        public bool HasChangeUsernameClaim
        {
            get => hasChangeUsernameClaim;
            set => this.SetProperty(ref hasChangeUsernameClaim, value);
        }
        /// <summary>
        /// Recomputed on every read from UserGroupLocator. A group is left out only when its
        /// Options carry both the AdminUsergroup and the Guest flag, so a group with just one of
        /// them still appears.
        /// </summary>
        public IEnumerable<UserGroupViewModel> UserGroups
        {
            get
            {
                return this.UserGroupLocator.EnumerableSource.Where(ug =>
                !(ug.Options.HasFlag(UserGroupOptionType.AdminUsergroup) && ug.Options.HasFlag(UserGroupOptionType.Guest))
                );
            }
        }

        /// <summary>
        /// Assigned by the section module and null until then, which is why OnResetCommands uses a
        /// null-conditional call.
        /// </summary>
        SimpleCommand<object, object> updateCommand;
        public SimpleCommand<object, object> UpdateCommand
        {
            get => this.updateCommand;
            internal set => this.SetProperty(ref this.updateCommand, value);
        }

        /// <summary>
        /// Set without validation. The duplicate checks skip the record whose Id equals this value,
        /// so it must be set before the fields they compare.
        /// </summary>
        [Required]
        public int UserId
        {
            get => userId;
            set => this.SetProperty(ref this.userId, value);
        }
        int userId;

        [Required]
        public int GroupId
        {
            get => groupId;
            set => this.SetPropertyAndValidate(ref this.groupId, value);
        }
        int groupId;

        /// <summary>
        /// Besides these attributes, AfterValidatePropery rejects names that contain any whitespace
        /// or that match another user's name when case is ignored.
        /// </summary>
        [Required]
        [FileInvalidCharactersValidation]
        [MaxLength(30)]
        public string UserName
        {
            get => userName;
            set => this.SetPropertyAndValidate(ref this.userName, value);
        }
        string userName;

        #region General

        [MaxLength(45)]
        public string City
        {
            get => city;
            set => this.SetPropertyAndValidate(ref this.city, value);
        }
        string city;

        [CharacterOnlyValidation]
        [MaxLength(45)]
        public string FirstName
        {
            get => firstName;
            set => this.SetPropertyAndValidate(ref this.firstName, value);
        }
        string firstName;

        [CharacterOnlyValidation]
        [MaxLength(45)]
        public string LastName
        {
            get => lastName;
            set => this.SetPropertyAndValidate(ref this.lastName, value);
        }
        string lastName;

        [MaxLength(254)]
        [EmailNullEmptyValidation]
        public string Email
        {
            get => email;
            set => this.SetPropertyAndValidate(ref this.email, value);
        }
        string email;

        [MaxLength(65536)]
        [DataType(DataType.MultilineText)]
        public string Address
        {
            get => address;
            set => this.SetPropertyAndValidate(ref this.address, value);
        }
        string address;

        [MaxLength(20)]
        [PhoneNullEmptyValidation]
        [DataType(DataType.PhoneNumber)]
        public string Phone
        {
            get => phone;
            set => this.SetPropertyAndValidate(ref this.phone, value);
        }
        string phone;

        [MaxLength(20)]
        [PhoneNullEmptyValidation]
        [DataType(DataType.PhoneNumber)]
        public string Mobile
        {
            get => mobile;
            set => this.SetPropertyAndValidate(ref this.mobile, value);
        }
        string mobile;

        [MaxLength(8)]
        [DataType(DataType.PostalCode)]
        public string PostCode
        {
            get => postCode;
            set => this.SetPropertyAndValidate(ref this.postCode, value);
        }
        string postCode;

        [MaxLength(45)]
        public string Country
        {
            get => country;
            set => this.SetPropertyAndValidate(ref this.country, value);
        }
        string country;

        [EnumDataType(typeof(Sex))]
        public Sex Sex
        {
            get => sex;
            set => this.SetPropertyAndValidate(ref this.sex, value);
        }
        Sex sex;

        [DataType(DataType.Date)]
        public DateTime? BirthDate
        {
            get => birthDate;
            set => this.SetPropertyAndValidate(ref this.birthDate, value);
        }
        DateTime? birthDate;

        [MaxLength(255)]
        public string Identification
        {
            get => identification;
            set => this.SetPropertyAndValidate(ref this.identification, value);
        }
        string identification;

        #endregion General

        [Required]
        public bool IsDisabled
        {
            get => isDisabled;
            set => this.SetPropertyAndValidate(ref this.isDisabled, value);
        }
        bool isDisabled;

        /// <summary>
        /// Set without validation; ToSource copies it back into the entity.
        /// </summary>
        public DateTime CreatedTime
        {
            get => createdTime;
            set => this.SetProperty(ref this.createdTime, value);
        }
        DateTime createdTime; 

        /// <summary>
        /// Set without validation and read by the module to disable updates; ToSource does not copy
        /// it back into the entity.
        /// </summary>
        public bool IsDeleted
        {
            get => isDeleted;
            set => this.SetProperty(ref this.isDeleted, value);
        }
        bool isDeleted;

        #endregion Properties

        #region Constructor

        [ImportingConstructor]
        public UserDetailProfileSectionViewModel(UserDetailProfileView view) : base(view) { }
        #endregion Constructor

        #region ResetCommands override

        /// <summary>
        /// Re-raises CanExecuteChanged so the enabled state of UpdateCommand follows changes in
        /// validation.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            this.UpdateCommand?.RaiseCanExecuteChanged();
        }

        #endregion ResetCommands override

        #region Validation

        /// <summary>
        /// Runs the base validation for the property first, then adds errors found by comparing
        /// against users in Locator.EnumerableSource other than the one whose Id equals UserId.
        /// Each comparison ignores other users whose own value is null or whitespace.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);

            if (propertyName == nameof(UserName))
            {
                // The match ignores case: if another user is named "Admin", typing "admin" adds
                // VE_NAME_USED.
                if (!string.IsNullOrWhiteSpace(this.UserName) &&
                    Locator.EnumerableSource
                    .Where(x => x.Id != this.UserId)
                    .Where(x => !string.IsNullOrWhiteSpace(x.UserName))
                    .Where(x => string.Compare(x.UserName, this.UserName, true) == 0).FirstOrDefault() is IUserMemberViewModel userWithSameName)
                {
                    var msg = LocalizationService.Loc("VE_NAME_USED");
                    this.AddError(propertyName, msg);
                }

                // This check is separate from the duplicate check, so one value can collect both
                // errors; "john doe" fails here because of its space. The scan reads the incoming
                // value rather than the property.
                if (!string.IsNullOrWhiteSpace(this.UserName))
                {
                    if ((value.ToString()).Any(c => Char.IsWhiteSpace(c)))
                    {
                        var msg = LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED");
                        this.AddError(propertyName, msg);
                    }
                }
            }

            else if (propertyName == nameof(Email))
            {
                if (!string.IsNullOrWhiteSpace(this.Email))
                {
                    if (this.Locator.EnumerableSource
                        .Where(x => x.Id != this.UserId)
                        .Where(x => !string.IsNullOrWhiteSpace(x.Email))
                        .Where(x => string.Compare(x.Email, this.Email, true) == 0).FirstOrDefault() is IUserMemberViewModel userWithSameEmail)
                    {
                        // The localized text is formatted with the conflicting user's UserName, so
                        // the message can name who already uses the email.
                        var msg = LocalizationService.Loc("VE_EMAIL_USED_BY");
                        msg = string.Format(msg, userWithSameEmail.UserName);
                        this.AddError(propertyName, msg);
                    }
                }
            }

            else if (propertyName == nameof(Identification))
            {
                // Follows the same pattern as Email: it is skipped when empty, the comparison
                // ignores case, and the message is formatted with the name of the user who already
                // holds the value.
                if (!string.IsNullOrWhiteSpace(this.Identification))
                {
                    if (this.Locator.EnumerableSource
                        .Where(x => x.Id != this.UserId)
                        .Where(x => !string.IsNullOrWhiteSpace(x.Identification))
                        .Where(x => string.Compare(x.Identification, this.Identification, true) == 0).FirstOrDefault() is IUserMemberViewModel userWithSameIdentification)
                    {
                        var msg = LocalizationService.Loc("VE_IDENTIFICATION_USED_BY");
                        msg = string.Format(msg, userWithSameIdentification.UserName);
                        this.AddError(propertyName, msg);
                    }
                }
            }
            // Chained with a plain if instead of else if; because the property names differ, at
            // most one branch still runs.
            if (propertyName == nameof(Mobile))
            {
                if (!string.IsNullOrWhiteSpace(this.Mobile))
                {
                    // A number the parser rejects adds no error here. For an accepted number, the
                    // duplicate test is a suffix match on other users' stored Mobile: if the
                    // parsed form were "6912345678", a stored "+306912345678" would count as used.
                    if (MobilePhoneParser.IsValidMobilePhoneWithParse(this.Mobile, out string parsedMobilePhone) &&
                         Locator.EnumerableSource
                        .Where(x => x.Id != this.UserId)
                        .Where(x => !string.IsNullOrWhiteSpace(x.Mobile))
                        .Where(x => x.Mobile.EndsWith(parsedMobilePhone)).Any())
                    {
                        var msg = LocalizationService.Loc("VE_MOBILE_USED");
                        this.AddError(propertyName, msg);
                    }
                }
            }
        }

        #endregion Validation

        /// <summary>
        /// Throws on null. Most setters validate, so loading runs each field's checks, including
        /// the duplicate scans. UserId is assigned first so that those scans skip this user's own
        /// record.
        /// </summary>
        public void FromSource(UserMember entity)
        {
            if(entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            this.UserId = entity.Id;
            this.GroupId = entity.UserGroupId;
            this.UserName = entity.Username;

            this.FirstName = entity.FirstName;
            this.LastName = entity.LastName;
            this.Country = entity.Country;
            this.Email = entity.Email;
            this.City = entity.City;
            this.Address = entity.Address;
            this.Phone = entity.Phone;
            this.Mobile = entity.MobilePhone;
            this.PostCode = entity.PostCode;
            this.Sex = entity.Sex;
            this.BirthDate = entity.BirthDate;
            this.IsDisabled = entity.IsDisabled;
            this.Identification = entity.Identification;
            this.CreatedTime = entity.CreatedTime;
            this.IsDeleted = entity.IsDeleted;
        }

        /// <summary>
        /// Builds a new entity instead of updating the loaded one. UserCredential carries only the
        /// same Id, and IsDeleted is not copied.
        /// </summary>
        public UserMember ToSource()
        {
            return new UserMember
            {
                Id = UserId,
                UserCredential = new UserCredential
                {
                    Id = UserId
                },
                UserGroupId = GroupId,
                Username = UserName,

                FirstName = FirstName,
                LastName = LastName,
                MobilePhone = Mobile,
                Phone = Phone,
                Address = Address,
                City = City,
                Country = Country,
                PostCode = PostCode,
                Sex = Sex,
                BirthDate = BirthDate,
                Email = Email,
                IsDisabled = IsDisabled,
                Identification = Identification,
                CreatedTime = CreatedTime
            };
        }
    }
}
