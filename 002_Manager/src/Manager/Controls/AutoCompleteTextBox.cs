namespace Manager.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// An editable combo box that offers the suggestions of its provider for the text typed.
    /// </summary>
    public class AutoCompleteTextBox : ComboBox
    {
        private bool selecting;

        public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register(nameof(Provider), typeof(ISuggestionProvider), typeof(AutoCompleteTextBox));

        public AutoCompleteTextBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
        }

        public ISuggestionProvider Provider
        {
            get => (ISuggestionProvider)GetValue(ProviderProperty);
            set => SetValue(ProviderProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            selecting = true;
            try
            {
                base.OnSelectionChanged(e);
            }
            finally
            {
                selecting = false;
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (Provider == null || selecting)
                return;

            ItemsSource = string.IsNullOrEmpty(Text) ? null : Provider.GetSuggestions(Text);
            IsDropDownOpen = ItemsSource != null;
        }
    }
}
