using System;

namespace Manager
{
    /// <summary>
    /// User fields searched besides the user name.
    /// </summary>
    [Flags]
    public enum UserSearchFields
    {
        None = 0,
        Phone = 1,
        MobilePhone = 2,
        FirstName = 4,
        LastName = 8,
        Email = 16,
        Mobile = MobilePhone,
    }
}
