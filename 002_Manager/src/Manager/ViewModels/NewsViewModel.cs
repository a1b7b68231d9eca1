using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    /// <summary>
    /// Manipulates news.
    /// </summary>
    [Export]
    public class NewsViewModel : SelectViewModelBase<Views.NewsView>
    {
        /// <summary>
        /// Create a new instance of <see cref="NewsViewModel"/>.
        /// </summary>
        /// <param name="view"></param>
        [ImportingConstructor]
        public NewsViewModel(Views.NewsView view) : base(view)
        {
            
        }

        /// <summary>
        /// Imports <see cref="FeedItemsViewModel"/>.
        /// </summary>
        [Import]
        public FeedItemsViewModel Feeds { get; protected set; }

        /// <summary>
        /// Imports <see cref="NewsItemsViewModel"/>.
        /// </summary>
        [Import]
        public NewsItemsViewModel News { get; protected set; }

        /// <summary>
        /// Provides binding for news items.
        /// </summary>
        [Export]
        public class NewsItemsViewModel : ItemsListViewModelBaseOfType<NewsItemViewModel, NullView>
        {
            /// <summary>
            /// Create a new instance of <see cref="NewsItemsViewModel"/>.
            /// </summary>
            public NewsItemsViewModel()
            {
                
            }
        }

        /// <summary>
        /// Provides binding for feed items.
        /// </summary>
        [Export]
        public class FeedItemsViewModel : ItemsListViewModelBaseOfType<FeedItemViewModel, NullView>
        {
            /// <summary>
            /// Create a new instance of <see cref="FeedItemsViewModel"/>.
            /// </summary>
            public FeedItemsViewModel()
            {

            }
        }
    }
}
