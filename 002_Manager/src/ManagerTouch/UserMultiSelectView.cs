/*
 * Code-behind for a user selection view that adjusts grid input for the UserMultiSelectViewModel
 * in its DataContext. Selection changes go to the model, a left click toggles a row when the model
 * allows multiple selection, and Enter runs the model's accept command. Each handler needs
 * DataContext to be that view model.
 */
namespace Manager.Views {
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Manager.ViewModels;
    using SharedLib;
    using SharedLib.Views;

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserMultiSelectView : UserControl, IView {
        public UserMultiSelectView() {
            InitializeComponent();
        }

        private UserMultiSelectViewModel Model { get { return DataContext as UserMultiSelectViewModel; } }

        /// <summary>
        /// Walks up the visual tree from startObject and returns the first element of the given
        /// type, which may be startObject itself, or null if no ancestor matches.
        /// </summary>
        public static DependencyObject GetVisualParentByType(DependencyObject startObject, Type type) {
            if (startObject == null) throw new ArgumentNullException("startObject");
            var parent = startObject;
            while (parent != null) {
                if (type.IsInstanceOfType(parent)) break;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            Model.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// In multi-select mode a left press flips the clicked row's selection, so other rows stay
        /// selected without modifier keys. Handling the preview event stops the grid's normal click
        /// selection. Clicks whose source is not a FrameworkElement, or that fall outside any row,
        /// are left alone.
        /// </summary>
        private void DataGridRowPreviewMouseDownHandler(object sender, MouseButtonEventArgs e) {
            if (!Model.SelectMultiple) return;
            if (e.LeftButton == MouseButtonState.Pressed) {
                var depObj = (e.OriginalSource as FrameworkElement);
                if (depObj == null) return;
                var row = GetVisualParentByType(depObj, typeof(DataGridRow)) as DataGridRow;
                if (row != null) {
                    row.IsSelected = !row.IsSelected;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Enter is always consumed, so no other handler acts on it; the accept command runs only
        /// if CanExecute allows it.
        /// </summary>
        private void OnDatagridPreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                e.Handled = true;
                if (Model.AcceptCommand.CanExecute(null))
                    Model.AcceptCommand.Execute(null);
            }

        }
    }
}
