using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using Manager.Views;
using SharedLib.ViewModels;
using SharedLib.Views;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// A news item shown on the client PCs.
    /// </summary>
    public class NewsItemViewModel : ValidateViewModelBase<NullView>, ISourceConverter<News>
    {
        private int id;
        private string title;
        private string data;
        private string url;
        private DateTime createdTime;

        public NewsItemViewModel()
        {
        }

        public NewsItemViewModel(News source)
        {
            FromSource(source);
        }

        public int Id { get => id; set => SetProperty(ref id, value); }

        [Required]
        public string Title { get => title; set => SetPropertyAndValidate(ref title, value); }

        public string Data { get => data; set => SetProperty(ref data, value); }

        public string Url { get => url; set => SetProperty(ref url, value); }

        public DateTime CreatedTime { get => createdTime; set => SetProperty(ref createdTime, value); }

        public void FromSource(News source)
        {
            Id = source.Id;
            Title = source.Title;
            Data = source.Data;
            Url = source.Url;
            CreatedTime = source.CreatedTime;
        }

        public News ToSource()
        {
            return new News { Id = Id, Title = Title, Data = Data, Url = Url, CreatedTime = CreatedTime };
        }
    }

    /// <summary>
    /// A news feed shown on the client PCs.
    /// </summary>
    public class FeedItemViewModel : ValidateViewModelBase<NullView>, ISourceConverter<Feed>
    {
        private int id;
        private string title;
        private string url;

        public FeedItemViewModel()
        {
        }

        public FeedItemViewModel(Feed source)
        {
            FromSource(source);
        }

        public int Id { get => id; set => SetProperty(ref id, value); }

        public string Title { get => title; set => SetProperty(ref title, value); }

        [Required]
        public string Url { get => url; set => SetPropertyAndValidate(ref url, value); }

        public void FromSource(Feed source)
        {
            Id = source.Id;
            Title = source.Title;
            Url = source.Url;
        }

        public Feed ToSource()
        {
            return new Feed { Id = Id, Title = Title, Url = Url };
        }
    }

    /// <summary>
    /// Dialog that edits a news item or a feed; it accepts once the item is valid.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewsEditViewModel<T> : DialogViewModelBase<IClosableView> where T : ValidateViewModelBase<NullView>
    {
        private T item;

        [ImportingConstructor]
        public NewsEditViewModel(BaseDialog view, NewsEditView content) : base(view)
        {
            view.Content = content;
        }

        public T Item
        {
            get => item;
            set
            {
                if (item != null)
                    item.ErrorsChanged -= OnItemErrorsChanged;
                SetProperty(ref item, value);
                if (item != null)
                    item.ErrorsChanged += OnItemErrorsChanged;
            }
        }

        protected override bool OnCanAcceptCommand(object parameter) => base.OnCanAcceptCommand(parameter) && Item?.IsValid != false;

        private void OnItemErrorsChanged(object sender, DataErrorsChangedEventArgs e) => ResetCommands();
    }
}
