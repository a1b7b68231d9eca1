// Stand-in for MahApps.Metro.Controls.Dialogs.DialogManager (MahApps.Metro): shows a window's dialogs as plain WPF
// windows owned by it; message dialogs are plain message boxes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        private static readonly Dictionary<BaseMetroDialog, Window> shown = new Dictionary<BaseMetroDialog, Window>();

        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK
                : style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel : MessageBoxButton.YesNoCancel;
            var answer = window != null && window.IsVisible
                ? MessageBox.Show(window, message, title, buttons)
                : MessageBox.Show(message, title, buttons);
            switch (answer)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return Task.FromResult(MessageDialogResult.Affirmative);
                case MessageBoxResult.Cancel:
                    return Task.FromResult(style == MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary
                        ? MessageDialogResult.FirstAuxiliary : MessageDialogResult.Negative);
                default:
                    return Task.FromResult(MessageDialogResult.Negative);
            }
        }

        public static Task<string> ShowInputAsync(this MetroWindow window, string title, string message, MetroDialogSettings settings = null)
        {
            var input = new TextBox();
            var ok = new Button { Content = "OK", IsDefault = true };
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = message });
            panel.Children.Add(input);
            panel.Children.Add(ok);
            panel.Children.Add(cancel);
            var host = CreateHost(window, title, panel);
            ok.Click += (sender, e) => host.DialogResult = true;
            return Task.FromResult(host.ShowDialog() == true ? input.Text : null);
        }

        public static async Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            var text = new TextBlock { Text = message };
            var bar = new ProgressBar { Height = 10, Minimum = 0, Maximum = 1 };
            var cancel = isCancelable ? new Button { Content = "Cancel" } : null;
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(text);
            panel.Children.Add(bar);
            if (cancel != null)
                panel.Children.Add(cancel);
            var dialog = new CustomDialog { Title = title, Content = panel };
            await ShowMetroDialogAsync(window, dialog, settings);
            return new ProgressDialogController(dialog, text, bar, cancel);
        }

        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            if (dialog == null)
                throw new ArgumentNullException(nameof(dialog));
            lock (shown)
            {
                if (shown.ContainsKey(dialog))
                    throw new InvalidOperationException("The dialog is already visible.");
                dialog.OwningWindow = window;
                var host = CreateHost(window, dialog.Title, dialog);
                host.Closed += (sender, e) => { lock (shown) shown.Remove(dialog); };
                shown.Add(dialog, host);
                host.Show();
            }
            return Task.CompletedTask;
        }

        public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            Window host;
            lock (shown)
            {
                if (dialog == null || !shown.TryGetValue(dialog, out host))
                    throw new InvalidOperationException("The dialog is not visible in the window.");
                shown.Remove(dialog);
            }
            host.Content = null;
            host.Close();
            return Task.CompletedTask;
        }

        private static Window CreateHost(MetroWindow owner, string title, object content)
        {
            return new Window
            {
                Title = title ?? string.Empty,
                Content = content,
                Owner = owner != null && owner.IsVisible ? owner : null,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            };
        }
    }
}
