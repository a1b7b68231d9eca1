// Stand-in of the Welvinex server: the users, their profiles, balances and sessions on the hosts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IntegrationLib;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using Welvinex.DAL;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Types

        /// <summary>
        /// A session of a user on a host; open until it ends.
        /// </summary>
        private sealed class SessionRecord
        {
            public int UserId { get; set; }
            public int HostId { get; set; }
            public int Slot { get; set; }
            public DateTime Start { get; set; }
            public DateTime? End { get; set; }

            public UserSessionInfo ToInfo()
            {
                return new UserSessionInfo
                {
                    UserId = UserId,
                    HostId = HostId,
                    Slot = Slot,
                    State = End.HasValue ? SessionState.Ended : SessionState.Active,
                    Span = ((End ?? DateTime.Now) - Start).TotalSeconds,
                };
            }
        }

        #endregion

        #region Fields
        private readonly List<SessionRecord> sessions = new List<SessionRecord>();
        private readonly Dictionary<int, byte[]> pictures = new Dictionary<int, byte[]>();

        /// <summary>
        /// The salted password hashes of the users, kept apart from the entities sent to the Managers.
        /// </summary>
        private readonly Dictionary<int, UserCredential> credentials = new Dictionary<int, UserCredential>();
        #endregion

        #region Handlers

        private void AddUserHandlers()
        {
            On(ManagerToServiceOpType.UserCreate, (manager, args) => AddUser(CheckUserName((UserMember)args[0])));
            On(ManagerToServiceOpType.UserUpdate, (manager, args) =>
            {
                var profile = CheckUserName((UserMember)args[0]);
                ChangeUser(profile.Id, user =>
                {
                    user.Username = profile.Username;
                    user.UserGroupId = profile.UserGroupId;
                    user.FirstName = profile.FirstName;
                    user.LastName = profile.LastName;
                    user.Email = profile.Email;
                    user.Phone = profile.Phone;
                    user.MobilePhone = profile.MobilePhone;
                    user.Address = profile.Address;
                    user.City = profile.City;
                    user.Country = profile.Country;
                    user.PostCode = profile.PostCode;
                    user.Sex = profile.Sex;
                    user.BirthDate = profile.BirthDate;
                    user.Identification = profile.Identification;
                }, UserChangeType.InfoResset);
                return Get<UserMember>(profile.Id);
            });
            On(ManagerToServiceOpType.UserDelete, (manager, args) => ChangeUser((int)args[0], user => user.IsDeleted = true, UserChangeType.Deleted));
            On(ManagerToServiceOpType.UserUndelete, (manager, args) => ChangeUser((int)args[0], user => user.IsDeleted = false, UserChangeType.Undeleted));
            On(ManagerToServiceOpType.UserRemove, (manager, args) =>
            {
                GenericRemove(typeof(UserMember), Get<UserMember>((int)args[0]).Id);
                server.Push(new UserProfileChangeEventArgs { UserId = (int)args[0], Type = UserChangeType.Removed });
                return null;
            });
            On(ManagerToServiceOpType.UserDisable, (manager, args) =>
            {
                var user = Get<UserMember>((int)args[0]);
                user.IsDisabled = (bool)args[1];
                user.EnableDate = user.IsDisabled ? Arg<DateTime?>(args, 2) : null;
                user.DisabledDate = user.IsDisabled ? DateTime.Now : (DateTime?)null;
                Changed(typeof(UserMember), EntityEventType.Updated, user);
                server.Push(new UserEnabledChangedEventArgs { UserId = user.Id, Type = UserChangeType.Enabled, Disabled = user.IsDisabled, EnableDate = user.EnableDate, DisabledDate = user.DisabledDate });
                return null;
            });
            On(ManagerToServiceOpType.UserPasswordSet, (manager, args) =>
            {
                SetPassword(Get<UserMember>((int)args[0]).Id, args[1] as string);
                return null;
            });
            On(ManagerToServiceOpType.UserPersonalInfoReset, (manager, args) => ChangeUser((int)args[0], user =>
            {
                user.FirstName = user.LastName = user.Email = user.Phone = user.MobilePhone = null;
                user.Address = user.City = user.Country = user.PostCode = null;
                user.BirthDate = null;
                user.Sex = Sex.Unspecified;
            }, UserChangeType.InfoResset));
            On(ManagerToServiceOpType.UserPictureGet, (manager, args) => pictures.TryGetValue(Get<UserMember>((int)args[0]).Id, out var picture) ? picture : null);
            On(ManagerToServiceOpType.UserPictureSet, (manager, args) =>
            {
                pictures[Get<UserMember>((int)args[0]).Id] = args[1] as byte[];
                server.Push(new UserPictureChangedEventArgs { UserId = (int)args[0], Type = UserChangeType.PictureChanged, NewPicture = args[1] as byte[] });
                return null;
            });
            On(ManagerToServiceOpType.UserSmartCardUIDSet, (manager, args) =>
            {
                var uid = args[1] as string;
                foreach (var owner in All<UserMember>().Where(x => uid != null && x.SmartCardUID == uid))
                {
                    owner.SmartCardUID = null;
                }

                Get<UserMember>((int)args[0]).SmartCardUID = uid;
                server.Push(new UserSmartCardChangedEventArgs { UserId = (int)args[0], Type = UserChangeType.SmartCardAssigned, SmartCardUID = uid });
                return null;
            });
            On(ManagerToServiceOpType.UserBillingOptionsSet, (manager, args) =>
            {
                Get<UserMember>((int)args[0]).BillingOptions = (BillingOption)args[1];
                server.Push(new BillingOptionsChangedEventArgs { UserId = (int)args[0], Type = UserChangeType.BillingOptionsChanged, Options = (BillingOption)args[1] });
                return null;
            });
            On(ManagerToServiceOpType.UserNegativeBalanceEnable, (manager, args) =>
            {
                Get<UserMember>((int)args[0]).IsNegativeBalanceAllowed = (bool)args[1];
                server.Push(new UserEnableNegativeBalanceEventArgs { UserId = (int)args[0], Type = UserChangeType.NegativeBalanceEnabled, Enabled = (bool)args[1] });
                return args[1];
            });
            On(ManagerToServiceOpType.UserNoteAdd, (manager, args) =>
            {
                var note = (UserNote)args[0];
                Get<UserMember>(note.UserId);
                note.CreatedTime = DateTime.Now;
                note.CreatedById = manager.Operator?.Id;
                return GenericAdd(typeof(UserNote), note, false, false);
            });
            On(ManagerToServiceOpType.UserNoteUpdate, (manager, args) =>
            {
                var note = (UserNote)args[0];
                var stored = Get<UserNote>(note.Id);
                note.CreatedTime = stored.CreatedTime;
                note.CreatedById = stored.CreatedById;
                note.ModifiedById = manager.Operator?.Id;
                return GenericUpdate(typeof(UserNote), note);
            });
            On(ManagerToServiceOpType.UserNoteGet, (manager, args) => args[0] is int userId
                ? All<UserNote>().Where(note => note.UserId == userId).ToList()
                : Where(All<UserNote>(), (IEnumerable<Filter>)args[0]).ToList());
            On(ManagerToServiceOpType.UserGroupRemove, (manager, args) =>
            {
                var group = Get<UserGroup>((int)args[0]);
                var target = Arg<int?>(args, 1) ?? All<UserGroup>().FirstOrDefault(x => x.IsDefault && x.Id != group.Id)?.Id ?? 0;
                foreach (var user in All<UserMember>().Where(x => x.UserGroupId == group.Id))
                {
                    user.UserGroupId = target;
                }

                return GenericRemove(typeof(UserGroup), group.Id);
            });
            On(ManagerToServiceOpType.UserGroupHostDisallowedGet, (manager, args) => Get<UserGroup>((int)args[0]).DissalowedHostGroups
                .Any(x => x.HostGroupId == (int)args[1] && x.IsDisallowed));
            On(ManagerToServiceOpType.EntityCount, (manager, args) => Where(Items((Type)args[0]).Values, (IEnumerable<Filter>)args[1]).Count());
            On(ManagerToServiceOpType.MarkDeleted, (manager, args) =>
            {
                var entity = (EntityBase)args[0];
                var stored = All<Invoice>().SelectMany(x => x.InvoiceLines).Cast<EntityBase>()
                    .Concat(store.Where(x => x.Key.IsInstanceOfType(entity)).SelectMany(x => x.Value.Values).Cast<EntityBase>())
                    .FirstOrDefault(x => x.Id == entity.Id && x.GetType() == entity.GetType()) as IDeletable;
                (stored ?? throw new KeyNotFoundException($"No {entity.GetType().Name} has the id {entity.Id}.")).IsDeleted = true;
                return null;
            });

            On(ManagerToServiceOpType.UserBalanceGet, (manager, args) => args.Length > 0
                ? Balance((int)args[0])
                : (object)All<UserMember>().ToDictionary(user => user.Id, user => Balance(user.Id)));
            On(ManagerToServiceOpType.UserCloseBalance, (manager, args) =>
            {
                var userId = Get<UserMember>((int)args[0]).Id;
                var invoices = ((IEnumerable<int>)args[2]).Select(Get<Invoice>).ToList();
                CheckDeposits(userId, (IEnumerable<Payment>)args[1]);
                foreach (var payment in (IEnumerable<Payment>)args[1])
                {
                    var left = payment.Amount;
                    foreach (var invoice in invoices.Where(x => Outstanding(x) > 0 && left > 0))
                    {
                        var amount = Math.Min(left, Outstanding(invoice));
                        AddPayments(invoice, new[] { new Payment { PaymentMethodId = payment.PaymentMethodId, Amount = amount, AmountReceived = amount } });
                        left -= amount;
                    }
                }

                server.Push(new UserBalanceCloseEventArgs { UserId = userId }, new UserBalanceEventArgs { UserId = userId, Balance = Balance(userId) });
                return null;
            });
            On(ManagerToServiceOpType.UserProductTimeGet, (manager, args) => All<Invoice>().Where(x => x.UserId == (int)args[0])
                .SelectMany(invoice => invoice.InvoiceLines.OfType<InvoiceLineExtended>().Where(x => x is InvoiceLineTime || x is InvoiceLineTimeFixed)
                    .Select(line => new UserProductTime
                    {
                        InvoiceLineId = line.Id,
                        Type = line is InvoiceLineTime ? UserProductTimeType.Time : UserProductTimeType.TimeFixed,
                        ProductName = line.ProductName,
                        IsDeleted = line.IsDeleted,
                        IsVoided = invoice.IsVoided,
                    }))
                .ToList());

            On(ManagerToServiceOpType.UserLogin, (manager, args) => Login((int)args[0], (int)args[1], Arg<int?>(args, 2)));
            On(ManagerToServiceOpType.UserLogout, (manager, args) => Logout((int)args[0]));
            On(ManagerToServiceOpType.UserMove, (manager, args) =>
            {
                var session = sessions.FirstOrDefault(x => x.UserId == (int)args[0] && !x.End.HasValue) ?? throw new InvalidOperationException("The user is not logged in.");
                return Login(session.UserId, (int)args[1], session.Slot);
            });
            On(ManagerToServiceOpType.UserGuestLogin, (manager, args) => Login(AddGuest(new UserGuest { UserGroupId = Arg<int?>(args, 1) ?? GuestGroupOf((int)args[0]) }).Id, (int)args[0], Arg<int?>(args, 2)));
            On(ManagerToServiceOpType.UserGuestReserve, (manager, args) =>
            {
                var guest = AddGuest(new UserGuest { UserGroupId = Arg<int?>(args, 2) ?? 0, IsReserved = true, ReservedHostId = Arg<int?>(args, 0), ReservedSlot = Arg<int?>(args, 1) });
                return new GuestReserveResult { Result = UserReserveResult.Success, UserId = guest.Id, IsNewGuest = true, Entity = guest };
            });
            On(ManagerToServiceOpType.UserSessionInfoGet, (manager, args) => sessions.Where(x => x.UserId == (int)args[0]).Select(x => x.ToInfo()).ToList());
            On(ManagerToServiceOpType.UserSessionOpenInfoGet, (manager, args) => sessions.Where(x => !x.End.HasValue).Select(x => x.ToInfo()).ToList());
            On(ManagerToServiceOpType.UsageSessionActiveInfoGet, (manager, args) => sessions.Where(x => !x.End.HasValue)
                .Select(x => new UsageSessionInfo { UserId = x.UserId, CurrentUsageType = UsageType.None }).ToList());

            // Time is not billed here, so an active usage session has nothing to invoice.
            On(ManagerToServiceOpType.UsageSessionInvoiceActive, (manager, args) =>
            {
                Get<UserMember>((int)args[0]);
                return null;
            });
        }

        #endregion

        #region Functions

        /// <summary>
        /// Keeps the salted hash of the password; null clears it.
        /// </summary>
        private void SetPassword(int userId, string password)
        {
            var salt = PasswordHasher.GetNewSalt();
            credentials[userId] = password == null ? null : new UserCredential { Salt = salt, Password = PasswordHasher.GetHashedPassword(password, salt) };
        }

        /// <summary>
        /// Refuses a user without a user name or with the name of another user.
        /// </summary>
        private UserMember CheckUserName(UserMember user)
        {
            if (string.IsNullOrWhiteSpace(user.Username))
            {
                throw new ArgumentException("The user name is empty.");
            }

            if (All<UserMember>().Any(x => x.Id != user.Id && string.Equals(x.Username, user.Username, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ArgumentException($"The user name {user.Username} is used.");
            }

            return user;
        }

        private UserMember AddUser(UserMember user)
        {
            user.CreatedTime = DateTime.Now;
            GenericAdd(typeof(UserMember), user, false, false);
            server.Push(new UserProfileEventArgs { UserId = user.Id, Type = UserChangeType.Created, UserProfile = user });
            return user;
        }

        /// <summary>
        /// Adds the guest with the next guest name, in the default user group when it has none.
        /// </summary>
        private UserGuest AddGuest(UserGuest guest)
        {
            guest.Username = $"Guest {All<UserMember>().OfType<UserGuest>().Count() + 1}";
            if (guest.UserGroupId == 0)
            {
                guest.UserGroupId = All<UserGroup>().FirstOrDefault(x => x.IsDefault)?.Id ?? 0;
            }

            return (UserGuest)AddUser(guest);
        }

        /// <summary>
        /// The default guest group of the host's group, else a group with the guest option.
        /// </summary>
        private int GuestGroupOf(int hostId)
        {
            var hostGroupId = Get<Host>(hostId).HostGroupId;
            return All<HostGroup>().FirstOrDefault(x => x.Id == hostGroupId)?.DefaultGuestGroupId
                ?? All<UserGroup>().FirstOrDefault(x => x.Options.HasFlag(UserGroupOptionType.GuestGroup))?.Id ?? 0;
        }

        /// <summary>
        /// Changes the user and tells the Managers of the change of profile.
        /// </summary>
        private object ChangeUser(int userId, Action<UserMember> change, UserChangeType changeType)
        {
            var user = Get<UserMember>(userId);
            change(user);
            Changed(typeof(UserMember), EntityEventType.Updated, user);
            server.Push(new UserProfileEventArgs { UserId = userId, Type = changeType, UserProfile = user });
            return null;
        }

        /// <summary>
        /// Starts a session of the user on the host, ending the user's session elsewhere.
        /// </summary>
        private LoginResult Login(int userId, int hostId, int? slot)
        {
            if (Get<UserMember>(userId).IsDisabled)
            {
                throw new InvalidOperationException("The user is disabled.");
            }

            var host = Get<Host>(hostId);
            if (host.State.HasFlag(HostState.OutOfOrder))
            {
                return LoginResult.HostInactiveOutOfOrder;
            }

            if (sessions.Any(x => x.HostId == hostId && x.UserId != userId && !x.End.HasValue && (x.Slot == (slot ?? 0))))
            {
                return LoginResult.HostInUse;
            }

            Logout(userId);
            var held = LicenseReservations();
            var session = new SessionRecord { UserId = userId, HostId = hostId, Slot = slot ?? 0, Start = DateTime.Now };
            sessions.Add(session);
            server.Push(new UserStateChangeEventArgs { UserId = userId, HostId = hostId, NewState = LoginState.LoggedIn },
                new UserSessionChangedEventArgs { UserId = userId, HostId = hostId, Slot = session.Slot, State = SessionState.Active });
            LicenseReservationsChanged(held);
            LeaveWaitingLines(userId);
            return LoginResult.Success;
        }

        private LogoutResult Logout(int userId)
        {
            var held = LicenseReservations();
            foreach (var session in sessions.Where(x => x.UserId == userId && !x.End.HasValue))
            {
                session.End = DateTime.Now;
                var info = session.ToInfo();
                // The session ends, and its user is left reserved: the state the logouts panel follows up.
                server.Push(new UserStateChangeEventArgs { UserId = userId, HostId = session.HostId, NewState = LoginState.LoggedOut },
                    new UserSessionChangedEventArgs { UserId = userId, HostId = session.HostId, Slot = session.Slot, State = info.State, Span = info.Span },
                    new UserSessionChangedEventArgs { UserId = userId, HostId = session.HostId, Slot = session.Slot, State = SessionState.Reserved });

                // The freed host changes the hosts the first users of its group's line can take.
                if (Find<Host>(session.HostId)?.HostGroupId is int hostGroupId)
                {
                    WaitingLineChanged(new[] { hostGroupId });
                }
            }

            LicenseReservationsChanged(held);
            return LogoutResult.Ok;
        }

        /// <summary>
        /// The user's deposits less what the user owes on invoices.
        /// </summary>
        private UserBalance Balance(int userId)
        {
            var deposits = DepositBalance(userId);
            var onInvoices = All<Invoice>().Where(x => x.UserId == userId).Sum(Outstanding);
            return new UserBalance { Deposits = deposits, OnInvoices = onInvoices, Balance = deposits - onInvoices, Points = PointsBalance(userId) };
        }

        #endregion
    }
}
