/*
 * Lists user operators and edits them through a modal dialog view model. Add seeds a new operator
 * entity with every claim the provider reports and loads it into a fresh edit view model. If the
 * dialog returns true, Add wraps the result in a proxy and adds it. Edit reloads the selected
 * proxy from the dialog result and records it as modified. The edit view model turns claims into
 * permission rows and disables the signed-in user's granted Settings row and any row whose claim
 * dependencies are not granted. It hashes a password only when one was typed.
 */
using CoreLib;
using IntegrationLib;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// The edit view model imports this list as Parent and checks user names against its Items.
    /// </summary>
    [Export]
    public class OperatorsViewModel : ItemsListViewModelBase<UserOperatorViewModelProxy,IView>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public OperatorsViewModel(Views.OperatorsView view)
            : base(view)
        {
            // Turns on the base list's modification tracking, which OnEditCommand feeds through
            // ModifiedItems.
            IsTrackingModifications = true;

        }
        [Import]
        private IClaimTypeInfoProvider ClaimsProvider { get; set; }

        /// <summary>
        /// A new operator starts with one permission per provider claim, so every claim shows as
        /// granted in the dialog. The container returns a new edit view model each time because of
        /// its NonShared policy. Validate runs before ShowDialog so that errors appear at once.
        /// Only a result of true adds the operator; false or null discards it.
        /// </summary>
        protected override void OnAddCommand(object parameter)
        {
            Welvinex.DAL.Entities.UserOperator entity = new Welvinex.DAL.Entities.UserOperator();

            var perms = ClaimsProvider.Get().Select(claim => new Welvinex.DAL.Entities.UserPermission()
            {
                Type = claim.Resource,
                Value = claim.Operation,
            });
            entity.Permissions.UnionWith(perms);

            UserOperatorEditViewModel editViewModel = ImportComposer.Container.GetExportedValue<UserOperatorEditViewModel>();
            // PassWord makes SetPassword true on the edit view model.
            editViewModel.RequiredUserInfo = UserInfoTypes.PassWord;
            editViewModel.FromSource(entity);
            editViewModel.Validate();
            var result = editViewModel.ShowDialog();
            if (result == true)
            {
                UserOperatorViewModelProxy viewModel = new UserOperatorViewModelProxy(editViewModel.ToSource());
                Add(viewModel);
            }
        }

        /// <summary>
        /// Edits the proxy in place. FromSource replaces the proxy's Entity with the new entity the
        /// dialog built. The proxy is then recorded in ModifiedItems under Entity, and the commands
        /// are refreshed. SelectedItem must not be null, because its Entity is read straight away.
        /// </summary>
        protected override void OnEditCommand(object parameter)
        {
            var selectedItem = SelectedItem;
            var entity = selectedItem.Entity;
            UserOperatorEditViewModel editViewModel = ImportComposer.Container.GetExportedValue<UserOperatorEditViewModel>();
            editViewModel.RequiredUserInfo = UserInfoTypes.PassWord;
            editViewModel.FromSource(entity);
            editViewModel.Validate();
            var result = editViewModel.ShowDialog();
            if (result == true)
            {
                var source = editViewModel.ToSource();
                selectedItem.FromSource(source);
                ModifiedItems.GetOrAdd(selectedItem, x => new HashSet<string>()).Add(nameof(UserOperatorViewModelProxy.Entity));
                ResetCommands();
            }
        }

        /// <summary>
        /// Operators can never be removed from this list, and OnCanDeleteCommand below also always
        /// returns false.
        /// </summary>
        protected override bool OnCanRemoveCommand(object parameter)
        {
            return false;
        }

        protected override bool OnCanDeleteCommand(object param)
        {
            return false;
        }
        /// <summary>
        /// Adds an ascending UserName sort to the items view once the imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ItemsView.SortDescriptions.Add(new SortDescription(nameof(UserOperatorViewModelProxy.UserName), ListSortDirection.Ascending));
        }
    }

    /// <summary>
    /// A list row that keeps the entity it was loaded from. ToSource returns that same entity
    /// object instead of building a new one.
    /// </summary>
    public class UserOperatorViewModelProxy : UserOperatorViewModelBase
    {
        public UserOperatorViewModelProxy(Welvinex.DAL.Entities.UserOperator source)
        {
            FromSource(source);
        }

        public Welvinex.DAL.Entities.UserOperator Entity { get; private set; }

        public override void FromSource(Welvinex.DAL.Entities.UserOperator entity)
        {
            base.FromSource(entity);
            Entity = entity;
        }

        public override Welvinex.DAL.Entities.UserOperator ToSource() => Entity;
    }

    /// <summary>
    /// A dialog view model that creates or edits one operator and is created anew for each import.
    /// FromSource must run before the dialog is shown. It sets Entity, which the user name check
    /// compares against, and it fills Items with the permission rows.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserOperatorEditViewModel : ItemListDialogSelectViewModelBase<IClosableView>, ISourceConverter<Welvinex.DAL.Entities.UserOperator>
    {
        private string userName;
        private string firstName;
        private string lastName;
        private string email;
        private string address;
        private string phone;
        private string mobile;
        private string country;
        private string city;
        private string postCode;
        private string password;
        private string repeatPassword;
        private DateTime? birthDate;
        private Sex sex;
        private int userId;
        private bool isDisabled;
        private UserInfoTypes requiredUserInfo;
        private ShiftOption shiftOptions;
        private IEnumerable<Welvinex.DAL.Entities.UserPermission> permissions;

        /// <summary>
        /// The dialog is fixed at 450 wide and 720 high and cannot be resized, because equal
        /// MinWidth and MaxWidth pin the width.
        /// </summary>
        [ImportingConstructor]
        public UserOperatorEditViewModel(BaseDialog dialog) : base(dialog)
        {
            dialog.Content = new UserOperatorEditView();
            dialog.MinWidth = 450;
            dialog.MaxWidth = 450;
            dialog.Height = 720;
            dialog.MaxHeight = 720;
            dialog.ResizeMode = System.Windows.ResizeMode.NoResize;
        }
        [Import]
        OperatorsViewModel Parent { get; set; }
        [Import]
        private IClaimTypeInfoProvider ClaimsProvider { get; set; }

        [Import]
        public LocalizationService LocalizationService { get; protected set; }

        [Required]
        public int UserId
        {
            get => userId;
            set => SetProperty(ref userId, value);
        }

        [MaxLength(30)]
        [Required]
        public string UserName
        {
            get => userName;
            set => SetPropertyAndValidate(ref userName, value);
        }
        [MaxLength(45)]
        public string City
        {
            get => city;
            set => SetPropertyAndValidate(ref city, value);
        }

        [CharacterOnlyValidation]
        [MaxLength(45)]
        public string FirstName
        {
            get => firstName;
            set => SetPropertyAndValidate(ref firstName, value);
        }

        [CharacterOnlyValidation]
        [MaxLength(45)]
        public string LastName
        {
            get => lastName;
            set => SetPropertyAndValidate(ref lastName, value);
        }
        [MaxLength(254)]
        [EmailNullEmptyValidation]
        public string Email
        {
            get => email;
            set => SetPropertyAndValidate(ref email, value);
        }

        [MaxLength(65536)]
        [DataType(DataType.MultilineText)]
        public string Address
        {
            get => address;
            set => SetPropertyAndValidate(ref address, value);
        }

        [MaxLength(20)]
        [PhoneNullEmptyValidation]
        [DataType(DataType.PhoneNumber)]
        public string Phone
        {
            get => phone;
            set => SetPropertyAndValidate(ref phone, value);
        }

        [MaxLength(20)]
        [PhoneNullEmptyValidation]
        [DataType(DataType.PhoneNumber)]
        public string Mobile
        {
            get => mobile;
            set => SetPropertyAndValidate(ref mobile, value);
        }

        [MaxLength(8)]
        [DataType(DataType.PostalCode)]
        public string PostCode
        {
            get => postCode;
            set => SetPropertyAndValidate(ref postCode, value);
        }
        [MaxLength(45)]
        public string Country
        {
            get => country;
            set => SetPropertyAndValidate(ref country, value);
        }

        [EnumDataType(typeof(Sex))]
        public Sex Sex
        {
            get => sex;
            set => SetPropertyAndValidate(ref sex, value);
        }
        [DataType(DataType.Date)]
        public DateTime? BirthDate
        {
            get => birthDate;
            set => SetPropertyAndValidate(ref birthDate, value);
        }
        [Required]
        public bool IsDisabled
        {
            get => isDisabled;
            set => SetPropertyAndValidate(ref isDisabled, value);
        }

        public ShiftOption ShiftOptions
        {
            get => shiftOptions;
            set => SetProperty(ref shiftOptions, value);
        }

        public IEnumerable<Welvinex.DAL.Entities.UserPermission> Permissions
        {
            get => permissions;
            set => SetProperty(ref permissions, value);
        }

        public UserInfoTypes RequiredUserInfo
        {
            get => requiredUserInfo;
            set => SetProperty(ref requiredUserInfo, value);
        }

        public bool SetPassword => NeedsInfoOfType(UserInfoTypes.PassWord);

        /// <summary>
        /// Changing Password revalidates RepeatPassword so the Compare check runs again. Without
        /// this, typing "abc" in RepeatPassword and then "abc" in Password would leave the earlier
        /// mismatch error in place.
        /// </summary>
        public string Password
        {
            get => password;
            set
            {
                SetPropertyAndValidate(ref password, value);
                ValidateProperty(RepeatPassword, nameof(RepeatPassword));
            }
        }
        [Compare(nameof(Password))]
        public string RepeatPassword
        {
            get => repeatPassword;
            set => SetPropertyAndValidate(ref repeatPassword, value);
        }

        [IgnorePropertyModification]
        public bool IsCurrentUser { get; protected set; }
        [IgnorePropertyModification]
        private Welvinex.DAL.Entities.UserOperator Entity { get; set; }
        /// <summary>
        /// RequiredUserInfo works as flags. When RequiredUserInfo is PassWord, (PassWord &amp;
        /// PassWord) == PassWord gives true.
        /// </summary>
        private bool NeedsInfoOfType(UserInfoTypes type) => (RequiredUserInfo & type) == type;

        /// <summary>
        /// UserName can get two extra errors here. The duplicate check ignores case and skips the
        /// row whose Entity is the one being edited, so renaming "Admin" to "admin" passes. A new
        /// operator's Entity is not in the list, so every row is compared. The regex catches
        /// trailing whitespace only: "bob " fails and " bob" passes.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            if (propertyName == nameof(UserName))
            {
                if (!string.IsNullOrWhiteSpace(UserName) && Parent.Items.Where(x => string.Compare(x.UserName, UserName, true) == 0 && x.Entity != Entity).Any())
                {
                    AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                }

                if (!string.IsNullOrWhiteSpace(value as string) && Regex.IsMatch(value.ToString(), @"\s+$"))
                {
                    AddError(propertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));
                }
            }
        }

        /// <summary>
        /// Entity is assigned first so the UserName validation that the setter triggers can exclude
        /// this operator. A null entity throws before any property changes.
        /// </summary>
        public void FromSource(Welvinex.DAL.Entities.UserOperator entity)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            UserId = entity.Id;
            UserName = entity.Username;
            FirstName = entity.FirstName;
            LastName = entity.LastName;
            Country = entity.Country;
            Email = entity.Email;
            City = entity.City;
            Address = entity.Address;
            Phone = entity.Phone;
            Mobile = entity.MobilePhone;
            PostCode = entity.PostCode;
            Sex = entity.Sex;
            BirthDate = entity.BirthDate;
            IsDisabled = entity.IsDisabled;
            Permissions = entity.Permissions;
            ShiftOptions = entity.ShiftOptions;
            // With no principal or identity, currentUserId is null and the comparison gives false.
            int? currentUserId = App.Principal?.UserIdentity?.UserId;
            int modifiedUserId = Entity.Id;
            IsCurrentUser = currentUserId == modifiedUserId;

            // One row is built per provider claim. A row is granted when the entity holds a
            // permission with the same Type and Value, and it takes that permission's Id, or 0
            // when none matches. For the signed-in user, a granted Settings "*" row is disabled.
            // Every IsGranted change on a row reruns EvaluateEnabled.
            var items = ClaimsProvider.Get().Select(x =>
            {
                var item = new UserPermissionViewModel
                {
                    UserId = UserId,
                    Name = x.Name,
                    Group = x.Group,
                    Description = x.Description,
                    Type = x.Resource,
                    Value = x.Operation,
                    ClaimType = (ServerService.WelvinexClaimTypes)x.Type
                };
                var obj = entity.Permissions.FirstOrDefault(pr => pr.Type == x.Resource && pr.Value == x.Operation);
                item.Id = obj?.Id ?? 0;
                item.IsGranted = obj != null;
                item.IsSettingPermission = x.Resource == "Settings" && x.Operation == "*";
                if (IsCurrentUser && item.IsSettingPermission && item.IsGranted)
                {
                    item.IsDisabled = true;
                }
                item.PropertyChanged += OnPermissionPropertyChanged;
                return item;
            });
            // ToList builds the rows once, so the rows shown, subscribed to and read by
            // EvaluateEnabled and ToSource are the same objects. Enumerating the lazy Select again
            // would create new ones.
            Items = items.ToList();

            EvaluateEnabled();
        }

        private void OnPermissionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserPermissionViewModel.IsGranted))
            {
                EvaluateEnabled();
            }
        }

        /// <summary>
        /// permissions is a lazy query, so each Any call reads the current IsGranted values. A row
        /// other than the Settings one is checked when its claim type's ClaimDescriptionAttribute
        /// lists DependsOn. Such a row is disabled unless every dependency's Resource and Operation
        /// pair is granted. For example, if B depends on A and A is not granted, B is disabled;
        /// granting A reruns this method and B is enabled again. IsGranted on disabled rows is left
        /// as it is.
        /// </summary>
        private void EvaluateEnabled()
        {
            var claimViewModels = Items.OfType<UserPermissionViewModel>();

            var permissions = claimViewModels
                .Where(claim => claim.IsGranted)
                .Select(claim => claim.ToSource());

            foreach (var claimViewModel in claimViewModels)
            {
                if (!claimViewModel.IsSettingPermission)
                {
                    // The attribute is read from the enum value, and rows whose claim type has
                    // none are left unchanged.
                    var description = claimViewModel.ClaimType.GetAttributeOfType<ServerService.ClaimDescriptionAttribute>();
                    if (description != null && description.DependsOn != null)
                    {
                        var deps = description.DependsOn.Select(@enum => @enum.GetAttributeOfType<ServerService.ClaimDescriptionAttribute>()).Where(value => value != null);

                        bool dependOtherDisabled = false;
                        foreach (var dep in deps)
                        {
                            if (dep.DependsOn != null)
                            {
                                var depends = dep.DependsOn.Select(@enum => @enum.GetAttributeOfType<ServerService.ClaimDescriptionAttribute>()).Where(value => value != null);
                                dependOtherDisabled = !depends.All(attribute => permissions.Any(p => p.Type == attribute.Resource && p.Value == attribute.Operation));
                            }
                        }

                        claimViewModel.IsDisabled = dependOtherDisabled || !deps.All(attribute => permissions.Any(p => p.Type == attribute.Resource && p.Value == attribute.Operation));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new entity rather than updating Entity, so both Id and the credential Id come
        /// from UserId. The credential gets a fresh salt and hash only when Password is not blank;
        /// otherwise its Salt and Password stay unset. Only granted rows become permissions.
        /// </summary>
        public Welvinex.DAL.Entities.UserOperator ToSource()
        {
            Welvinex.DAL.Entities.UserOperator obj = new Welvinex.DAL.Entities.UserOperator() { Id = UserId, UserCredential = new Welvinex.DAL.Entities.UserCredential() { Id = UserId } };

            if (!string.IsNullOrWhiteSpace(Password))
            {
                var salt = Welvinex.DAL.PasswordHasher.GetNewSalt();
                var hashedPassword = Welvinex.DAL.PasswordHasher.GetHashedPassword(Password, salt);

                obj.UserCredential.Salt = salt;
                obj.UserCredential.Password = hashedPassword;
            }

            obj.Username = UserName;
            obj.Email = Email;
            obj.FirstName = FirstName;
            obj.LastName = LastName;
            obj.MobilePhone = Mobile;
            obj.Phone = Phone;
            obj.Address = Address;
            obj.City = City;
            obj.Country = Country;
            obj.PostCode = PostCode;
            obj.Sex = Sex;
            obj.BirthDate = BirthDate;
            obj.IsDisabled = IsDisabled;
            obj.ShiftOptions = ShiftOptions;

            var permissions = ItemsOfType<UserPermissionViewModel>()
                .Where(x => x.IsGranted)
                .Select(x => x.ToSource());
            obj.Permissions.UnionWith(permissions);


            return obj;
        }
    }

    /// <summary>
    /// A permission row in which Type and Value identify the claim, IsGranted holds the choice and
    /// the edit view model sets IsDisabled. Name, Group and Description raise no change
    /// notification.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserPermissionViewModel : ValidateViewModelBase<IView>, ISourceConverter<Welvinex.DAL.Entities.UserPermission>
    {
        private bool isGranted;
        private bool isDisabled;
        private string type;
        private string value;

        public int Id { get; set; }

        public int UserId { get; set; }
        [Required]
        [StringLength(255)]
        public string Type
        {
            get => type;
            set => SetPropertyAndValidate(ref type, value);
        }
        [Required]
        [StringLength(255)]
        public string Value
        {
            get => value;
            set => SetPropertyAndValidate(ref this.value, value);
        }

        /// <summary>
        /// Its PropertyChanged is what the edit view model listens to when it re-evaluates
        /// dependent rows.
        /// </summary>
        public bool IsGranted
        {
            get => isGranted;
            set => SetProperty(ref isGranted, value);
        }

        public string Name { get; set; }

        public string Group { get; set; }

        public string Description { get; set; }

        public bool IsDisabled
        {
            get => isDisabled;
            set => SetProperty(ref isDisabled, value);
        }

        public bool IsSettingPermission { get; set; }

        public ServerService.WelvinexClaimTypes ClaimType { get; set; }

        /// <summary>
        /// Each call returns a new entity, and Id stays 0 for a claim the operator did not hold
        /// when loaded.
        /// </summary>
        public Welvinex.DAL.Entities.UserPermission ToSource()
        {
            Welvinex.DAL.Entities.UserPermission source = new Welvinex.DAL.Entities.UserPermission() { Id = Id, UserId = UserId, Type = Type, Value = Value };

            return source;
        }

        public void FromSource(Welvinex.DAL.Entities.UserPermission source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            UserId = source.UserId;
            Type = source.Type;
            Value = source.Value;

        }
    }
}
