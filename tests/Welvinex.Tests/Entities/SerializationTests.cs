using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Xunit;

namespace Welvinex.Tests.Entities
{
    public class SerializationTests
    {
        private static T RoundTrip<T>(T value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void EntityGraphSurvivesTheDispatcherSerializer()
        {
            var app = new App { Id = 1, Title = "Game" };
            var exe = new AppExe { Id = 2, App = app, AppId = 1, Caption = "Play" };
            exe.MaxUsers.Add(new AppExeMaxUser { Id = 3, AppExeId = 2, MaxUsers = 4 });
            app.AppExes.Add(exe);
            app.AppLinks.Add(new AppLink { Id = 5, App = app, Url = "http://localhost/" });

            var args = RoundTrip(new EntityEventArgs<App>(EntityEventType.Added, new[] { app }, null));

            var copy = args.AddedItems.Single();
            var copyExe = copy.AppExes.Single();
            Assert.Equal(EntityEventType.Added, args.Type);
            Assert.Empty(args.RemovedItems);
            Assert.Equal("Game", copy.Title);
            Assert.Same(copy, copyExe.App);
            Assert.Equal(4, copyExe.MaxUsers.Single().MaxUsers);
            Assert.Same(copy, copy.AppLinks.Single().App);
        }

        [Fact]
        public void ServerErrorKeepsItsCodeAndMessage()
        {
            var error = new ShiftException(ShiftExceptionErrorCode.AlreadyActive);

            var copy = RoundTrip(error);

            Assert.Equal(ShiftExceptionErrorCode.AlreadyActive, copy.ErrorCode);
            Assert.Equal("Shift is already active, and can't be activated again.", copy.Message);
        }
    }
}
