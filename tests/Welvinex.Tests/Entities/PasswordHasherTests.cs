using Welvinex.DAL;
using Xunit;

namespace Welvinex.Tests.Entities
{
    public class PasswordHasherTests
    {
        [Fact]
        public void AcceptsTheRightPasswordAndRefusesOthers()
        {
            var salt = PasswordHasher.GetNewSalt();
            var hash = PasswordHasher.GetHashedPassword("s3cret", salt);

            Assert.True(PasswordHasher.IsValidPassword("s3cret", salt, hash));
            Assert.False(PasswordHasher.IsValidPassword("s3creT", salt, hash));
            Assert.False(PasswordHasher.IsValidPassword("s3cret", PasswordHasher.GetNewSalt(), hash));
        }
    }
}
