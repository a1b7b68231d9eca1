using System.Collections.Generic;
using System.Security.Claims;

namespace IntegrationLib
{
    /// <summary>
    /// Claims identity of a logged-in user.
    /// </summary>
    public class ClaimsUserIdentity : ClaimsIdentity
    {
        public ClaimsUserIdentity(int userId, IEnumerable<Claim> claims, string authenticationType) : base(claims, authenticationType)
        {
            UserId = userId;
        }

        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        public int UserId { get; }
    }
}
