/*
 * Manages news items and feeds in a flyout panel. The first Start registers the flyout, loads both
 * lists from the service, fills the view model and wires the add, edit and remove commands; later
 * calls only reopen the flyout. When the service connection drops, the module is marked unloaded,
 * so the next Start reloads the data and rewires the commands. Each command handler calls the
 * service first and changes the view model list only after that call returns, so a failed call
 * leaves the list as it was. The dictionaries hold the data as loaded and are not changed by the
 * handlers.
 */
namespace Manager.Modules
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using Welvinex.DAL.Entities;
    using Manager.ViewModels;
    using MahApps.Metro.Controls;
    using SharedLib.ViewModels;
    using SkinInterfaces;

    [Export]
    public class NewsModule : ModuleBase
    {
        /// <summary>
        /// Registered once and reused across reloads.
        /// </summary>
        private Flyout flyout;

        /// <summary>
        /// Cleared on disconnect so the next Start fetches fresh data.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Keyed by news Id, filled by Start; the add, edit and remove handlers update only the
        /// view model lists, not this dictionary.
        /// </summary>
        private Dictionary<int, News> news;

        private Dictionary<int, Feed> feeds;

        [ImportingConstructor]
        public NewsModule()
        {
        }

        [Import]
        private NewsViewModel Model { get; set; }

        /// <summary>
        /// Lazily creates an empty dictionary, so the getter never returns null.
        /// </summary>
        private Dictionary<int, News> News
        {
            get
            {
                if (this.news == null)
                {
                    this.news = new Dictionary<int, News>();
                }
                return this.news;
            }

            set
            {
                this.news = value;
            }
        }

        private Dictionary<int, Feed> Feeds
        {
            get
            {
                if (this.feeds == null)
                {
                    this.feeds = new Dictionary<int, Feed>();
                }
                return this.feeds;
            }

            set
            {
                this.feeds = value;
            }
        }

        private bool OnCanRemoveCommand(object param)
        {
            return this.Model.News.IsItemsSelected;
        }

        /// <summary>
        /// Items are removed on the service one by one. If a call throws partway, the earlier items
        /// are already gone on the service but the list is not changed, because RemoveRange runs
        /// only after the loop.
        /// </summary>
        private async void OnRemoveCommand(object param)
        {
            try
            {
                var itemList = this.Model.News.SelectedItems.ToList();
                int count = itemList.Count;

                if (await this.MessageService.ShowDeleteMultipleMessageAsync(count) == ManagerMessageDialogResult.Affirmative)
                {
                    foreach (var item in itemList)
                    {
                        await this.CurrentService.NewsRemoveAsync(item.Id);
                    }

                    this.Model.News.RemoveRange(itemList);
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanEditCommand(object param)
        {
            return this.Model.News.IsSingleSelected;
        }

        /// <summary>
        /// Edits a copy built from the selected item's source, so cancelling leaves the selected
        /// item untouched; it is refreshed only after the service update returns.
        /// </summary>
        private async void OnEditCommand(object param)
        {
            try
            {
                var selected = this.Model.News.SelectedItem;

                var dialog = this.CompositionService.GetExport<NewsEditViewModel<NewsItemViewModel>>();
                var item = new NewsItemViewModel(selected.ToSource());

                dialog.Value.Item = item;

                if (dialog.Value.ShowDialog() == true)
                {
                    var entity = item.ToSource();

                    await this.CurrentService.NewsUpdateAsync(entity);
                    selected.FromSource(entity);
                }

                this.CompositionService.ReleaseExport(dialog);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanAddCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// The new item is validated before the dialog opens. Its Id is copied from the entity
        /// passed to the service, and its creation time is set from the local clock.
        /// </summary>
        private async void OnAddCommand(object param)
        {
            try
            {
                var dialog = this.GetExportedValue<NewsEditViewModel<NewsItemViewModel>>();
                var newItem = new NewsItemViewModel();

                dialog.Item = newItem;
                newItem.Validate();

                if (dialog.ShowDialog() == true)
                {
                    var entity = newItem.ToSource();

                    await this.CurrentService.NewsAddAsync(entity);
                    newItem.Id = entity.Id;
                    newItem.CreatedTime = DateTime.Now;

                    this.Model.News.Add(newItem);
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanFeedAdd(object param)
        {
            return true;
        }

        /// <summary>
        /// Same flow as adding news, but without a local creation time.
        /// </summary>
        private async void OnFeedAdd(object param)
        {
            try
            {
                var dialog = this.GetExportedValue<NewsEditViewModel<FeedItemViewModel>>();
                var newItem = new FeedItemViewModel();

                dialog.Item = newItem;
                newItem.Validate();

                if (dialog.ShowDialog() == true)
                {
                    var entity = newItem.ToSource();

                    await this.CurrentService.FeedAddAsync(entity);
                    newItem.Id = entity.Id;

                    this.Model.Feeds.Add(newItem);
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanFeedRemove(object param)
        {
            return this.Model.Feeds.IsItemsSelected;
        }

        /// <summary>
        /// Same flow as removing news: service calls first, then one RemoveRange.
        /// </summary>
        private async void OnFeedRemove(object param)
        {
            try
            {
                var itemList = this.Model.Feeds.SelectedItems.ToList();
                int count = itemList.Count;

                if (await this.MessageService.ShowDeleteMultipleMessageAsync(count) == ManagerMessageDialogResult.Affirmative)
                {
                    foreach (var item in itemList)
                    {
                        await this.CurrentService.FeedRemoveAsync(item.Id);
                    }

                    this.Model.Feeds.RemoveRange(itemList);
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanFeedEdit(object param)
        {
            return this.Model.Feeds.IsSingleSelected;
        }

        /// <summary>
        /// Edits a copy of the selected feed, as with news, and refreshes the selected feed after
        /// the service update.
        /// </summary>
        private async void OnFeedEdit(object param)
        {
            try
            {
                var selected = this.Model.Feeds.SelectedItem;

                var dialog = this.GetExportedValue<NewsEditViewModel<FeedItemViewModel>>();
                var item = new FeedItemViewModel(selected.ToSource());

                dialog.Item = item;

                if (dialog.ShowDialog() == true)
                {
                    var entity = item.ToSource();

                    await this.CurrentService.FeedUpdateAsync(entity);
                    selected.FromSource(entity);
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// On the first call, or the first after a disconnect, this loads data and wires commands;
        /// every call opens the flyout.
        /// </summary>
        public async Task Start()
        {
            if (!this.isLoaded)
            {
                // The null-coalescing keeps the flyout registered earlier instead of registering a
                // second one on reload.
                this.flyout = this.flyout ?? this.MainModule.RegisterFlyout();

                this.flyout.Header = this.LocUpper("MODULE_NEWS_HEADER");

                this.flyout.DataContext = this.Model;
                this.flyout.Content = this.Model.View;

                // ToDictionary throws on a duplicate Id, which would abort loading before isLoaded
                // is set.
                var feedSource = await this.CurrentService.FeedGetAsync();
                this.Feeds = feedSource.ToDictionary(x => x.Id, y => y);

                var source = await this.CurrentService.NewsGetAsync();
                this.News = source.ToDictionary(x => x.Id, y => y);

                // The lists are reset before being refilled, so a reload starts from the data just
                // fetched.
                this.Model.News.Reset();
                this.Model.Feeds.Reset();
                this.Model.News.AddRange(this.News.Values.Select(x => new NewsItemViewModel(x)));
                this.Model.Feeds.AddRange(this.Feeds.Values.Select(x => new FeedItemViewModel(x)));

                // Commands are created anew on every load.
                this.Model.News.AddCommand = new ClaimAwareCommand<object, object>(this.OnCanAddCommand, this.OnAddCommand);
                this.Model.News.RemoveCommand = new ClaimAwareCommand<object, object>(this.OnCanRemoveCommand, this.OnRemoveCommand);
                this.Model.News.EditCommand = new ClaimAwareCommand<object, object>(this.OnCanEditCommand, this.OnEditCommand);

                this.Model.Feeds.AddCommand = new ClaimAwareCommand<object, object>(this.OnCanFeedAdd, this.OnFeedAdd);
                this.Model.Feeds.RemoveCommand = new ClaimAwareCommand<object, object>(this.OnCanFeedRemove, this.OnFeedRemove);
                this.Model.Feeds.EditCommand = new ClaimAwareCommand<object, object>(this.OnCanFeedEdit, this.OnFeedEdit);
                this.isLoaded = true;
            }

            this.flyout.IsOpen = true;
        }

        /// <summary>
        /// Only the disconnect case matters here; reconnecting loads nothing until Start is called
        /// again.
        /// </summary>
        protected override void OnServiceConnectionStateChanged(object sender, SharedLib.Dispatcher.DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);
            if (!e.IsConnected)
            {
                this.isLoaded = false;
            }
        }
    }
}
