using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// What members, guests and operators have in common: a login and personal details.
    /// </summary>
    [Serializable]
    public abstract class UserBase : EntityBase
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }
        public Sex Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public bool IsDisabled { get; set; }
        public UserCredential UserCredential { get; set; }
    }

    /// <summary>
    /// A member: a customer account.
    /// </summary>
    [Serializable]
    public class UserMember : UserBase
    {
        public int UserGroupId { get; set; }
        public string Identification { get; set; }
        public DateTime CreatedTime { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? EnableDate { get; set; }
        public DateTime? DisabledDate { get; set; }
        public bool? IsNegativeBalanceAllowed { get; set; }
        public BillingOption? BillingOptions { get; set; }
        public string SmartCardUID { get; set; }
    }

    /// <summary>
    /// A guest: a member account opened for a visit, possibly reserved for a host.
    /// </summary>
    [Serializable]
    public class UserGuest : UserMember
    {
        public bool IsJoined { get; set; }
        public bool IsReserved { get; set; }
        public int? ReservedHostId { get; set; }
        public int? ReservedSlot { get; set; }
    }

    /// <summary>
    /// An operator: a user of the Manager.
    /// </summary>
    [Serializable]
    public class UserOperator : UserBase
    {
        public ShiftOption ShiftOptions { get; set; }
        public ISet<UserPermission> Permissions { get; set; } = new HashSet<UserPermission>();
    }

    /// <summary>
    /// The password of a user, stored as a salted hash (see <see cref="Welvinex.DAL.PasswordHasher"/>).
    /// </summary>
    [Serializable]
    public class UserCredential : EntityBase
    {
        public byte[] Password { get; set; }
        public byte[] Salt { get; set; }
    }

    /// <summary>
    /// A permission (claim type and value) granted to an operator.
    /// </summary>
    [Serializable]
    public class UserPermission : EntityBase
    {
        public int UserId { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A note an operator keeps about a user.
    /// </summary>
    [Serializable]
    public class UserNote : EntityBase
    {
        public int UserId { get; set; }
        public NoteSeverity Sevirity { get; set; }
        public string Text { get; set; }
        public DateTime CreatedTime { get; set; }
        public int? CreatedById { get; set; }
        public int? ModifiedById { get; set; }
    }

    /// <summary>
    /// A custom attribute users can be given.
    /// </summary>
    [Serializable]
    public class Attribute : EntityBase
    {
        public string Name { get; set; }
        public string FriendlyName { get; set; }
    }

    /// <summary>
    /// The value of an attribute for a user.
    /// </summary>
    [Serializable]
    public class UserAttribute : EntityBase
    {
        public int UserId { get; set; }
        public int AttributeId { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Sex of a user.
    /// </summary>
    public enum Sex
    {
        Unspecified,
        Male,
        Female,
    }

    /// <summary>
    /// Severity of a user note.
    /// </summary>
    public enum NoteSeverity
    {
        Normal,
        High,
        RedAlert,
    }

    /// <summary>
    /// User information that has to be entered.
    /// </summary>
    [Flags]
    public enum UserInfoTypes
    {
        None = 0,
        PassWord = 1,
    }

    /// <summary>
    /// State of a user session.
    /// </summary>
    [Flags]
    public enum SessionState
    {
        None = 0,
        Initialization = 1,
        Pending = 2,
        Active = 4,
        Ended = 8,
        End = Ended,
        Issue = 16,
        Reserved = 32,
    }
}
