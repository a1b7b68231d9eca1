using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager.ViewModels;
using ServerService;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.News
{
    public class NewsTests : StandInTestsBase
    {
        /// <summary>
        /// Waits until the pushed items make the condition true.
        /// </summary>
        private static async Task WaitForAsync<T>(List<T> pushed, Func<List<T>, bool> condition)
        {
            var until = DateTime.Now.AddMilliseconds(WAIT);
            while (DateTime.Now < until)
            {
                lock (pushed)
                {
                    if (condition(pushed))
                        return;
                }

                await Task.Delay(20);
            }

            lock (pushed)
            {
                Assert.True(condition(pushed));
            }
        }

        /// <summary>
        /// Adds, edits and removes a news item and a feed as the news module does, through their item view models.
        /// </summary>
        [Fact]
        public async Task NewsItemAndFeedAreAddedEditedAndRemovedWithTheirEntityEvents()
        {
            var events = new List<IEntityEventArgs>();
            _service.EntityEvent += (sender, e) => { lock (events) events.Add(e); };

            var newItem = new NewsItemViewModel();
            Assert.False(newItem.Validate());
            newItem.Title = "Tournament";
            newItem.Data = "Saturday";
            var entity = newItem.ToSource();
            await _service.NewsAddAsync(entity);
            newItem.Id = entity.Id;
            var item = new NewsItemViewModel((await _service.NewsGetAsync()).Single());
            Assert.Equal("Tournament", item.Title);

            var edit = new NewsItemViewModel(item.ToSource()) { Title = "Tournament moved" };
            await _service.NewsUpdateAsync(edit.ToSource());
            Assert.Equal(new[] { "Tournament moved" }, (await _service.NewsGetAsync()).Select(x => x.Title));
            await _service.NewsRemoveAsync(item.Id);
            Assert.Empty(await _service.NewsGetAsync());

            var feed = new FeedItemViewModel { Title = "Scores" };
            Assert.False(feed.Validate());
            feed.Url = "http://127.0.0.1/scores";
            var feedEntity = feed.ToSource();
            await _service.FeedAddAsync(feedEntity);
            var feedEdit = new FeedItemViewModel((await _service.FeedGetAsync()).Single()) { Url = "http://127.0.0.1/results" };
            await _service.FeedUpdateAsync(feedEdit.ToSource());
            Assert.Equal(new[] { "http://127.0.0.1/results" }, (await _service.FeedGetAsync()).Select(x => x.Url));
            await _service.FeedRemoveAsync(feedEntity.Id);
            Assert.Empty(await _service.FeedGetAsync());

            await WaitForAsync(events, pushed => pushed.OfType<EntityEventArgs<Welvinex.DAL.Entities.News>>().Count() == 3 && pushed.OfType<EntityEventArgs<Feed>>().Count() == 3);
            Assert.True(events.OfType<EntityEventArgs<Feed>>().Select(x => x.Type).SequenceEqual(new[] { EntityEventType.Added, EntityEventType.Updated, EntityEventType.Removed }));
            Assert.Equal(item.Id, events.OfType<EntityEventArgs<Welvinex.DAL.Entities.News>>().Last().RemovedItems.Single().Id);
        }

        /// <summary>
        /// The stand-in pushes its own events as log changes, the ones the log module lists, each in its category.
        /// </summary>
        [Fact]
        public async Task StandInPushesItsRefusalsAndChangesAsLogChanges()
        {
            var logs = new List<Log>();
            _service.LogChange += (sender, e) => { lock (logs) logs.Add(e.Log); };

            await Assert.ThrowsAsync<ShiftException>(() => _service.ShiftStartAsync(100));
            await _service.RegisterAddAsync(new Register { Name = "Front" });

            await WaitForAsync(logs, pushed => pushed.Count == 2);
            var refusal = logs.Single(x => x.Category == LogCategories.Operation);
            Assert.Equal(SharedLib.EventTypes.Warning, refusal.MessageType);
            Assert.Contains("ShiftStart", refusal.Message);
            Assert.Equal(LogCategories.General, logs.Single(x => x != refusal).Category);
        }
    }
}
