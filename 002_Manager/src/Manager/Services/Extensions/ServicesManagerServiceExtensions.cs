using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IntegrationLib;

namespace Manager.Services.Extensions
{
    /// <summary>
    /// Logs an operator in to one of the services of the service manager.
    /// </summary>
    public static class ServicesManagerServiceExtensions
    {
        /// <summary>
        /// Type of the claim that carries the operator's <see cref="Welvinex.DAL.Entities.ShiftOption"/>.
        /// </summary>
        public const string SHIFT_OPTION_CLAIM = "ShiftOption";

        /// <summary>
        /// Makes the service the current one, so that the modules hear its authentication, connects it, authenticates
        /// the operator and makes the operator's principal; a refused log in leaves no current service.
        /// </summary>
        /// <returns>The principal of the operator, with the claims the server grants and the operator's id.</returns>
        /// <exception cref="SharedLib.Dispatcher.Exceptions.AccessDeniedException">The server refused the credentials.</exception>
        public static async Task<ClaimsUserPrincipal> LoginAsync(this ServicesManagerService manager, IRemoteWelvinexService service,
            string username, string password)
        {
            var welvinexService = service as WelvinexService ?? throw new ArgumentException("Not a Welvinex service.", nameof(service));
            manager.Current = welvinexService;
            try
            {
                await Task.Run(() =>
                {
                    if (!welvinexService.IsConnected)
                        welvinexService.Connect();
                    welvinexService.Authenticate(username, password);
                });

                var user = (await welvinexService.UserOperatorGetAsync())
                    .Single(x => string.Equals(x.Username, username, StringComparison.OrdinalIgnoreCase));
                var claims = user.Permissions
                    .Select(x => new Claim(x.Type, x.Value))
                    .Concat(new[]
                    {
                        new Claim(ClaimTypes.Name, user.Username),
                        new Claim(SHIFT_OPTION_CLAIM, user.ShiftOptions.ToString())
                    });
                return new ClaimsUserPrincipal(new ClaimsUserIdentity(user.Id, claims, nameof(WelvinexService)));
            }
            catch
            {
                manager.Current = null;
                welvinexService.Logout();
                throw;
            }
        }
    }
}
