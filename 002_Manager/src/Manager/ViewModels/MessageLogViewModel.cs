namespace Manager.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using Manager.Services;
    using Manager.Views;
    using SharedLib.ViewModels;
    using SharedLib.Views;

    /// <summary>
    /// The quick log: the messages the Manager's log service records, the newest first.
    /// </summary>
    [Export]
    public class MessageLogViewModel : ViewModel
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private MessageLogEventArgs selectedItem;
        private IView view;

        [ImportingConstructor]
        public MessageLogViewModel(ManagerLogService logService)
        {
            logService.MessageEvent += OnMessageEvent;
        }

        public ObservableCollection<MessageLogEventArgs> Items { get; } = new ObservableCollection<MessageLogEventArgs>();

        public MessageLogEventArgs SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value);
        }

        public IView View => view ?? (view = new MessageLogView { DataContext = this });

        public void OnSelectionChanged(object sender, EventArgs e)
        {
            SelectedItem = (sender as Selector)?.SelectedItem as MessageLogEventArgs;
        }

        private void OnMessageEvent(object sender, MessageLogEventArgs e)
        {
            if (dispatcher.CheckAccess())
                Items.Insert(0, e);
            else
                dispatcher.InvokeAsync(() => Items.Insert(0, e));
        }
    }
}
