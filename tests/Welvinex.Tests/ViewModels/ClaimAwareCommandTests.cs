using System.IdentityModel.Services;
using System.Security.Claims;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using SkinInterfaces;
using Xunit;

namespace Welvinex.Tests.ViewModels
{
    public class ClaimAwareCommandTests
    {
        private int payments;

        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "Pay")]
        private void OnPay(object parameter)
        {
            payments++;
        }

        [Fact]
        public void RefusesWithoutClaimAndRunsWithIt()
        {
            IPrincipal previous = Thread.CurrentPrincipal;
            try
            {
                var command = new ClaimAwareCommand<object, object>(parameter => true, OnPay);

                Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("Sale", "Refund") }, "Test"));
                Assert.False(command.CanExecute(null));
                command.Execute(null);
                Assert.Equal(0, payments);

                Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("Sale", "Pay") }, "Test"));
                Assert.True(command.CanExecute(null));
                command.Execute(null);
                Assert.Equal(1, payments);
            }
            finally
            {
                Thread.CurrentPrincipal = previous;
            }
        }
    }
}
