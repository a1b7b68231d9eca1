/*
 * View models for the manager's transaction screens. An abstract filter base reads its properties
 * tagged with FilterProperty attributes, by reflection, into a filter set, and raises one change
 * event per attribute when a tagged property changes. Once imports are satisfied, the base fills
 * its own user list from the imported user source, leaving out guests, and then follows that
 * source's add, remove and reset notifications under collection synchronization. Alongside it sit
 * a password dialog with length and match checks, and member, guest and asset view models that
 * derive display text and login flags from stored fields.
 */
using Manager.Views;
using ServerService;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SharedLib.Views;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows.Data;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
  /// <summary>
  /// Derived screens add their own tagged properties. GetFilters and the change event pick them up
  /// through reflection on the runtime type, so no registration step is needed.
  /// </summary>
  public abstract class TransactionFilterViewModelBase<TView> : ValidateViewModelBase<TView>, IPartImportsSatisfiedNotification where TView : IView
  {
    private string stringFilter;
    private DateTime? fromDate;
    private DateTime? toDate;
    private int? createdBy;
    private int? modifiedBy;
    private int? userId;
    private bool? isVoided;
    /// <summary>
    /// Not a filter itself. It is passed as the limit to ToFilterSet, so a new screen starts capped
    /// at 100 results.
    /// </summary>
    private int? maximumResults = 100;
    private IExecutionChangedAwareCommand resetFilterCommand;
    private IUserMemberViewModel selectedUser;
    /// <summary>
    /// Mirror of the imported user source with guests removed. OnImportsSatisfied registers it for
    /// collection synchronization, so every later edit goes through
    /// BindingOperations.AccessCollection.
    /// </summary>
    private readonly ObservableCollection<UserMemberViewModel> _users = new ObservableCollection<UserMemberViewModel>();

    [Import]
    public Manager.Services.LocalizationService LocalizationService { get; protected set; }

    [Import]
    private IViewModelLocatorList<UserMemberViewModel> UserLocator
    {
      get; set;
    }

    [Import]
    private IViewModelLocator<IUserOperatorViewModel> OperatorLocator
    {
      get; set;
    }

    public event EventHandler<FilterPropertyChangeEventArgs> FilterPropertyChange;

    public TransactionFilterViewModelBase(TView view) : base(view)
    {
      DefaultRefreshDelay =TimeSpan.FromSeconds(1);
    }

    public IExecutionChangedAwareCommand ResetFilterCommand
    {
      get
      {
        // Created on first read and then reused, so bindings always see the same instance. The
        // default can-execute returns false, so reset stays disabled unless a derived class
        // overrides both hooks.
        if (resetFilterCommand == null)
        {
          resetFilterCommand = new SimpleCommand<object, object>(OnCanResetFilterCommand, OnResetFilterCommand);
        }
        return resetFilterCommand;
      }
    }
    [IgnorePropertyModification]
    public IEnumerable<UserMemberViewModel> Users
    {
      get
      {
        return _users;
      }
    }

    [IgnorePropertyModification]
    public IEnumerable<IUserOperatorViewModel> Operators { get { return OperatorLocator.EnumerableSource; } }

    /// <summary>
    /// Has no FilterProperty attribute, so it never becomes part of GetFilters and raises no
    /// FilterPropertyChange.
    /// </summary>
    [IgnorePropertyModification]
    public string Filter
    {
      get
      {
        return stringFilter;
      }
      set
      {
        SetProperty(ref stringFilter, value, nameof(Filter));
      }
    }

    [IgnorePropertyModification]
    [FilterProperty("CreatedTime", Op.GreaterThanOrEqualTo)]
    public DateTime? FromDate
    {
      get
      {
        return fromDate;
      }
      set
      {
        SetProperty(ref fromDate, value, nameof(FromDate));
      }
    }

    [IgnorePropertyModification]
    [FilterProperty("CreatedTime", Op.LessThanOrEqualTo)]
    public DateTime? ToDate
    {
      get
      {
        return toDate;
      }
      set
      {
        // Pushes the chosen time forward by 23:59:59. A day picked at midnight becomes 23:59:59 of
        // that same day, so the <= filter covers the whole day. A value of 10:00 would become
        // 09:59:59 on the next day, since the time part is not cut first.
        if (value.HasValue)
        {
          DateTime endOfDay = value.Value.Add(TimeSpan.FromMinutes(1439.0));
          endOfDay = endOfDay.Add(TimeSpan.FromSeconds(59.0));
          value = endOfDay;
        }
        SetProperty(ref toDate, value, nameof(ToDate));
      }
    }

    [IgnorePropertyModification]
    [FilterProperty(nameof(UserId), Op.Equals)]
    public int? UserId
    {
      get
      {
        return userId;
      }
      set
      {
        SetProperty(ref userId, value, nameof(UserId));
      }
    }

    [IgnorePropertyModification]
    [FilterProperty("CreatedById", Op.Equals)]
    public virtual int? CreatedById
    {
      get
      {
        return createdBy;
      }
      set
      {
        SetProperty(ref createdBy, value, nameof(CreatedById));
      }
    }

    [IgnorePropertyModification]
    [FilterProperty("ModifiedById", Op.Equals)]
    public int? ModifiedById
    {
      get
      {
        return modifiedBy;
      }
      set
      {
        SetProperty(ref modifiedBy, value, nameof(ModifiedById));
      }
    }

    [FilterProperty("IsVoided", Op.Equals)]
    public bool? IsVoided
    {
      get
      {
        return isVoided;
      }
      set
      {
        SetProperty(ref isVoided, value, nameof(IsVoided));
      }
    }
    /// <summary>
    /// Null is accepted and is handed to ToFilterSet unchanged.
    /// </summary>
    [IgnorePropertyModification]
    public int? MaximumResults
    {
      get
      {
        return maximumResults;
      }
      set
      {
        SetProperty(ref maximumResults, value, nameof(MaximumResults));
      }
    }

    [IgnorePropertyModification]
    public IUserMemberViewModel SelectedUser
    {
      get
      {
        return selectedUser;
      }
      set
      {
        SetProperty(ref selectedUser, value, nameof(SelectedUser));
        // Setting UserId here raises its own change, and through it the FilterPropertyChange for
        // UserId. SelectedUser carries no filter attribute, so it raises none itself. A non-null
        // value must also implement IUserViewModel, or the cast throws.
        UserId = ((value == null) ? (int?)null : ((IUserViewModel)value).Id);
      }
    }
    protected virtual bool OnCanResetFilterCommand(object param)
    {
      return false;
    }

    protected virtual void OnResetFilterCommand(object param)
    {
    }
    /// <summary>
    /// For every FilterPropertyAttribute on the changed property, one event is raised that carries
    /// both the view model property name and the filter column. For example, changing FromDate
    /// raises one event with PropertyName "FromDate" and FilterPropertyName "CreatedTime". The
    /// handler is copied to a local first, so an unsubscribe during the call cannot null it
    /// mid-loop.
    /// </summary>
    protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
    {
      base.OnPropertyChanged(sender, args);
      var ev = FilterPropertyChange;
      if (ev == null)
        return;

      // Attributes are read from the sender's runtime type and gathered into a list before any
      // handler runs.
      var properties = sender.GetType()
        .GetProperty(args.PropertyName)
        .GetCustomAttributes(true)
        .OfType<FilterPropertyAttribute>()
        .Select(filter =>
        {
          return new FilterPropertyChangeEventArgs(args.PropertyName, filter.PropertyName,
            args.NewValue, args.OldValue);
        })
        .ToList();

      properties.ForEach(fArgs =>
      {
        ev.Invoke(this, fArgs);
      });
    }

    /// <summary>
    /// Goes over every public instance property of the runtime type. Each attribute yields one
    /// Filter, except when the attribute has Ignore set or the value is null without
    /// IncludeOnNullValue; those nulls are dropped before ToFilterSet. For example, with only
    /// FromDate set, the set holds one filter, CreatedTime &gt;= that date, limited by
    /// MaximumResults.
    /// </summary>
    public virtual IFilterSet GetFilters()
    {
      return GetType()
               .GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
               .SelectMany(propertyInfo =>
               {
                 return propertyInfo
                       .GetCustomAttributes(true)
                       .OfType<FilterPropertyAttribute>()
                       .Select(filterAttribute =>
                       {
                         if (filterAttribute.Ignore)
                         {
                           return null;
                         }
                         var value = propertyInfo.GetValue(this);
                         if (value == null && !filterAttribute.IncludeOnNullValue)
                         {
                           return null;
                         }
                         return new Filter
                         {
                           Operation = filterAttribute.Operation,
                           PropertyName = filterAttribute.PropertyName,
                           Value = value
                         };
                       });
               })
               .Where(result => result != null)
               .ToFilterSet(MaximumResults);
    }

    public virtual void OnImportsSatisfied()
    {
      // Synchronization is enabled before the first Add, with a lock object private to this
      // instance, so binding can accept changes made off the UI thread.
      BindingOperations.EnableCollectionSynchronization(_users, new object());
      // Copies a ToList snapshot, so changes to the source during the copy cannot break the loop.
      foreach (var item in UserLocator.EnumerableSource.ToList())
      {
        if (!(item is UserGuestViewModel))
          _users.Add(item);
      }
      // Live updates follow only when the source is an ObservableCollection. Any other source
      // leaves _users as this one-time copy.
      if (UserLocator.EnumerableSource is ObservableCollection<UserMemberViewModel> obs)
      {
        obs.CollectionChanged += OnUsersCollectionChanged;
      }
    }

    /// <summary>
    /// Handles Add, Remove and Reset only; Replace and Move are ignored. Guests are skipped both
    /// ways, and each edit takes the registered lock, since AccessCollection is called with write
    /// access set.
    /// </summary>
    private void OnUsersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                BindingOperations.AccessCollection(_users, () =>
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item is UserGuestViewModel)
                            continue;
                        // Any item that is not a guest must be a UserMemberViewModel, or this cast
                        // throws.
                        _users.Add((UserMemberViewModel)item);
                    }
                }, true);

                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                BindingOperations.AccessCollection(_users, () =>
                {
                    foreach (var item in e.OldItems)
                    {
                        if (item is UserGuestViewModel)
                            continue;

                        _users.Remove((UserMemberViewModel)item);
                    }
                }, true);

                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                BindingOperations.AccessCollection(_users, () =>
                {
                    // Reset clears the mirror and does not read the source again.
                    _users.Clear();
                }, true);
            }
        }
    }

    /// <summary>
    /// Extends the change arguments with the filter column named by the attribute, so one view
    /// model property can be reported under several columns.
    /// </summary>
    [Serializable]
  [DataContract]
  public class FilterPropertyChangeEventArgs : PropertyChangedEventArgsEx
  {
    public FilterPropertyChangeEventArgs(string propertyName, string filterPropertyName, object newValue, object oldValue)
      : base(propertyName, newValue, oldValue)
    {
      // A whitespace-only name also throws, not only null.
      if (string.IsNullOrWhiteSpace(filterPropertyName))
      {
        throw new ArgumentNullException(nameof(filterPropertyName));
      }
      FilterPropertyName = filterPropertyName;
    }

    [DataMember]
    public string FilterPropertyName { get; protected set; }
  }

  /// <summary>
  /// NonShared gives each import a new instance. The constructor puts a PasswordUpdateInput, taken
  /// from the shared container, into the dialog as its content.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class PasswordUpdateViewModel : DialogViewModelBase<IClosableView>
  {
    private string password;
    private string repeatPassword;
    private string oldPassword;
    private bool requireCurrentPassword;

    [ImportingConstructor]
    public PasswordUpdateViewModel(BaseDialog view) : base(view)
    {
      view.Content = ImportComposer.Container.GetExportedValue<PasswordUpdateInput>();
    }

    [Import]
    public Manager.Services.LocalizationService LocalizationService { get; protected set; }

    /// <summary>
    /// Required, 4 to 45 characters. RepeatPassword carries the same rules.
    /// </summary>
    [MaxLength(45), MinLength(4), Required]
    public string Password
    {
      get
      {
        return password;
      }
      set
      {
        SetPropertyAndValidate(ref password, value, nameof(Password));
      }
    }
    [MaxLength(45), MinLength(4), Required]
    public string RepeatPassword
    {
      get
      {
        return repeatPassword;
      }
      set
      {
        SetPropertyAndValidate(ref repeatPassword, value, nameof(RepeatPassword));
      }
    }

    /// <summary>
    /// Only the length is checked. It is not required, whatever RequireCurrentPassword holds.
    /// </summary>
    [MaxLength(45)]
    public string OldPassword
    {
      get
      {
        return oldPassword;
      }
      set
      {
        SetPropertyAndValidate(ref oldPassword, value, nameof(OldPassword));
      }
    }

    public bool RequireCurrentPassword
    {
      get
      {
        return requireCurrentPassword;
      }
      set
      {
        SetProperty(ref requireCurrentPassword, value, nameof(RequireCurrentPassword));
      }
    }

    /// <summary>
    /// The mismatch check runs only when RepeatPassword is validated. Password "abcd" with
    /// RepeatPassword "abce" adds the localized error to RepeatPassword. Editing Password
    /// afterwards does not re-check it until RepeatPassword is validated again or Validate runs.
    /// </summary>
    protected override void AfterValidatePropery(string propertyName, object value)
    {
      base.AfterValidatePropery(propertyName, value);
      if (propertyName == nameof(RepeatPassword) && Password != RepeatPassword)
      {
        AddError(propertyName, LocalizationService.Loc("VE_PASSWORD_MISMATCH"));
      }
    }
    protected override bool OnCanAcceptCommand(object parameter)
    {
      return base.OnCanAcceptCommand(parameter);
    }
    /// <summary>
    /// Validate runs every rule, the match check included, before the base accept logic. While any
    /// error remains, the base handling is skipped.
    /// </summary>
    protected override void OnAcceptCommand(object parameter)
    {
      Validate();
      if (!IsValid)
      {
        return;
      }
      base.OnAcceptCommand(parameter);
    }
  }

  /// <summary>
  /// Both setters are internal, so only code in this assembly can assign the asset.
  /// </summary>
  public class UserAssetViewModel : ViewModel
  {
    private AssetTypeViewModel assetType;
    private int assetId;
    public int AssetId
    {
      get
      {
        return assetId;
      }
      internal set
      {
        SetProperty(ref assetId, value, nameof(AssetId));
      }
    }

    public AssetTypeViewModel AssetType
    {
      get
      {
        return assetType;
      }
      internal set
      {
        SetProperty(ref assetType, value, nameof(AssetType));
      }
    }
  }

  /// <summary>
  /// Guests always report IsGuest as true and share one fixed UserName. The filter base relies on
  /// this type to keep guests out of its user list.
  /// </summary>
  public class UserGuestViewModel : UserMemberViewModel , IManagerUserGuestViewModel
    {
    private bool isJoined;
    private bool isReserved;
    private int? reservedHostId;
    private int? reservedSlot;
    private IHostViewModel reservedHost;

    /// <summary>
    /// Static and shared by all guests, so both strings must be assigned before any name is read.
    /// SLOT_STRING is upper-cased when a slot is shown, so it must not be null then.
    /// </summary>
    public static string GUEST_NAME_STRING;

    public static string SLOT_STRING;

    public UserGuestViewModel(Welvinex.DAL.Entities.UserGuest entity) : base(entity)
    {
    }
    public bool IsJoined
    {
      get
      {
        return isJoined;
      }
      protected set
      {
        SetProperty(ref isJoined, value, nameof(IsJoined));
      }
    }
    public bool IsReserved
    {
      get
      {
        return isReserved;
      }
      set
      {
        SetProperty(ref isReserved, value, nameof(IsReserved));
      }
    }
    public int? ReservedHostId
    {
      get
      {
        return reservedHostId;
      }
      set
      {
        SetProperty(ref reservedHostId, value, nameof(ReservedHostId));
      }
    }
    public int? ReservedSlot
    {
      get {
        return reservedSlot;
      }
      set
      {
        SetProperty(ref reservedSlot, value, nameof(ReservedSlot));
      }
    }
    public IHostViewModel ReservedHost
    {
      get
      {
        return reservedHost;
      }
      set
      {
        SetProperty(ref reservedHost, value, nameof(ReservedHost));
      }
    }
    public override bool IsGuest
    {
     get
      {
        return true;
      }
    }
        public override string UserName
        {
            get { return GUEST_NAME_STRING; }
        }
        /// <summary>
        /// Retrun guset username with the host in their reserved slot
        /// </summary>
        public string GuestUserName
        {
            get
            {
                return GetUsername();
            }
        }

        /// <summary>
        /// Falls back to the bare guest name unless the guest is reserved and ReservedHost is set.
        /// A slot is added only when the host allows more than one user, and it is shown one-based.
        /// With guest name G, host H with MaximumUsers 2 and ReservedSlot 0, the result is "G H
        /// [S:1]", where S is SLOT_STRING upper-cased.
        /// </summary>
        string GetUsername()
        {
            int? slot = ReservedSlot;
            var host = ReservedHost;
            if (!IsReserved || host == null)
                return GUEST_NAME_STRING;

            string result = String.Format("{0} {1}", GUEST_NAME_STRING, host.Name);

            if (slot != null && host != null && host.MaximumUsers > 1)
                result = String.Format("{0} [{1}:{2}]", result, SLOT_STRING.ToUpper(), slot + 1);

            return result;
        }

    /// <summary>
    /// The guest fields are copied only when the entity really is a UserGuest. ReservedHost is left
    /// as it was, so the host part of GuestUserName depends on whoever sets it.
    /// </summary>
    public override void FromSource(Welvinex.DAL.Entities.UserMember entity)
    {
      base.FromSource(entity);
      if (entity is Welvinex.DAL.Entities.UserGuest guest)
      {
        IsJoined = guest.IsJoined;
        IsReserved = guest.IsReserved;
        ReservedHostId = guest.ReservedHostId;
        ReservedSlot = guest.ReservedSlot;
      }
    }
    /// <summary>
    /// GuestUserName has no backing field, so a change to any of its inputs, or to Host or "Slot",
    /// must raise it by hand.
    /// </summary>
    protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
    {
      base.OnPropertyChanged(sender, args);
      if (args.PropertyName == nameof(Host) || args.PropertyName == "Slot" || args.PropertyName == nameof(ReservedHost) || args.PropertyName == nameof(ReservedSlot) || args.PropertyName == nameof(IsReserved))
      {
            RaisePropertyChanged("GuestUserName");
      }
      
    }
  }

  /// <summary>
  /// Holds login, host and balance state for one member. The filter base copies these items into
  /// its user list.
  /// </summary>
  public class UserMemberViewModel : UserMemberViewModelBase
  {
    private LoginState state;
    private string groupName;
    private IHostViewModel host;
    private int? hostId;
    private decimal balance;
    private double? availableTime;
    private double? availableCreditedTime;
    private bool userGroupNegativeBalanceEnabled;
    private bool negativeBalanceEnabled;
    private decimal usageBalance;
    private CreditLimitOptionType groupCreditLimitOptions;
    private decimal creditLimit;
    private bool isUnpaid;
    private ServerService.UsageType usageType;
    private string currentTimeProduct;

    public UserMemberViewModel(Welvinex.DAL.Entities.UserMember profile) : base(profile)
    {
    }

    public string GroupName
    {
      get
      {
        return groupName;
      }
      set
      {
        SetProperty(ref groupName, value, nameof(GroupName));
      }
    }

    public bool IsUserLoggedIn
    {
      get
      {
        // LoginState is tested as flags, so any state that includes the LoggedIn bit counts as
        // logged in.
        return State.HasFlag(LoginState.LoggedIn);
      }
    }

    public LoginState State
    {
      get
      {
        return state;
      }
      set
      {
        SetProperty(ref state, value, nameof(State));
        // IsUserLoggedIn is computed from State and has no field, so it is raised after every
        // State assignment.
        RaisePropertyChanged(nameof(IsUserLoggedIn));
      }
    }

    public int? HostId
    {
      get
      {
        return hostId;
      }
      set
      {
        SetProperty(ref hostId, value, nameof(HostId));
      }
    }

    public virtual IHostViewModel Host
    {
      get
      {
        return host;
      }
      set
      {
        SetProperty(ref host, value, nameof(Host));
      }
    }

    public decimal Balance
    {
      get
      {
        return balance;
      }
      set
      {
        SetProperty(ref balance, value, nameof(Balance));
      }
    }

    public double? AvailableTime
    {
      get
      {
        return availableTime;
      }
      set
      {
        SetProperty(ref availableTime, value, nameof(AvailableTime));
      }
    }

    public double? AvailableCreditedTime
    {
      get
      {
        return availableCreditedTime;
      }
      set
      {
        SetProperty(ref availableCreditedTime, value, nameof(AvailableCreditedTime));
      }
    }

    public decimal UsageBalance
    {
      get
      {
        return usageBalance;
      }
      set
      {
        SetProperty(ref usageBalance, value, nameof(UsageBalance));
      }
    }

    public bool IsUserGroupNegativeBalanceEnabled
    {
      get
      {
        return userGroupNegativeBalanceEnabled;
      }
      set
      {
        SetProperty(ref userGroupNegativeBalanceEnabled, value, nameof(IsUserGroupNegativeBalanceEnabled));
      }
    }

    public bool NegativeBalanceEnabled
    {
      get
      {
        return negativeBalanceEnabled;
      }
      internal set
      {
        SetProperty(ref negativeBalanceEnabled, value, nameof(NegativeBalanceEnabled));
      }
    }


    public CreditLimitOptionType CreditLimitOptions
    {
      get
      {
        return groupCreditLimitOptions;
      }
      set
      {
        SetProperty(ref groupCreditLimitOptions, value, nameof(CreditLimitOptions));
      }
    }

    public decimal CreditLimit
    {
      get
      {
        return creditLimit;
      }
      set
      {
        SetProperty(ref creditLimit, value, nameof(CreditLimit));
      }
    }

    /// <summary>
    /// Only a positive limit counts. With Deposits 10, UsageBalance 30 and CreditLimit 20, 10 - 30
    /// + 20 = 0, which is &lt;= 0, so the result is true. A limit of 0 always gives false. This
    /// class raises no change notification for this property when its inputs change.
    /// </summary>
    public bool IsOverCreditLimit
    {
      get
      {
        return CreditLimit > 0m && Deposits - UsageBalance + CreditLimit <= 0m;
      }
    }

    public bool IsUnpaid
    {
      get {
        return isUnpaid;
      }
      set
      {
        SetProperty(ref isUnpaid, value, nameof(IsUnpaid));
      }
    }
    public ServerService.UsageType UsageType
    {
      get
      {
        return usageType;
      }
      set
      {
        SetProperty(ref usageType, value, nameof(UsageType));
      }
    }

    public string CurrentTimeProduct
    {
      get
      {
        return currentTimeProduct;
      }
      set
      {
        SetProperty(ref currentTimeProduct, value, nameof(CurrentTimeProduct));
      }
    }
}
}
