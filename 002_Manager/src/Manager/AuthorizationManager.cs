/*
 * Allows access only if the principal holds a claim whose type is the first resource value and
 * whose value is the first action value.
 */
using System.Linq;
using System.Security.Claims;

namespace Manager
{
    public class AuthorizationManager : ClaimsAuthorizationManager
    {
        public override bool CheckAccess(AuthorizationContext context)
        {
            var resource = context.Resource.First().Value;
            var action = context.Action.First().Value;
            return context.Principal.HasClaim(resource, action);
        }
    }
}
