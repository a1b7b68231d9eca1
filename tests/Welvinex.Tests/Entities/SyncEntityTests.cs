using System;
using Welvinex.DAL.Entities;
using Xunit;

namespace Welvinex.Tests.Entities
{
    public class SyncEntityTests
    {
        [Fact]
        public void CopiesOnlyTheNamedProperties()
        {
            var created = new DateTime(2024, 5, 1, 10, 0, 0);
            var fromServer = new UserMember { Id = 7, CreatedTime = created, Username = "server", UserGroupId = 3 };
            var local = new UserMember { Username = "local", UserGroupId = 1, UserCredential = new UserCredential() };

            fromServer.SyncEntity(local, new[] { nameof(UserMember.Id), nameof(UserMember.CreatedTime), "NoSuchProperty" });

            Assert.Equal(7, local.Id);
            Assert.Equal(created, local.CreatedTime);
            Assert.Equal("local", local.Username);
            Assert.Equal(1, local.UserGroupId);
            Assert.NotNull(local.UserCredential);
        }
    }
}
