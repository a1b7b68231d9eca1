using System.Security.Claims;

namespace IntegrationLib
{
    /// <summary>
    /// Claims principal of a logged-in user.
    /// </summary>
    public class ClaimsUserPrincipal : ClaimsPrincipal
    {
        public ClaimsUserPrincipal(ClaimsUserIdentity identity) : base(identity)
        {
            UserIdentity = identity;
        }

        /// <summary>
        /// Gets the identity of the user.
        /// </summary>
        public ClaimsUserIdentity UserIdentity { get; }
    }
}
