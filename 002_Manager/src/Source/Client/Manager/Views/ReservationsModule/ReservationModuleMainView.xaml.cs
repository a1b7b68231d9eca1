/*
 * Code-behind for the reservations schedule. It sizes the Syncfusion schedule to its space,
 * deriving interval height from width and row count from height. It also cancels the schedule's
 * built-in menu, editor and delete. Instead it copies the selected date, host and reservation into
 * ReservationsViewModel and runs that view model's add or edit command. _loaded gates every
 * resize, _firstLoadExecuted lets the resource panel trigger one resize after a reload, and
 * _unloaded stops Schedule1_Loaded from resizing once the control has been unloaded.
 */
using Manager.ViewModels;
using SharedLib.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using YesNoButtonType = SharedLib.YesNoButtonType;

namespace Manager.Views
{
    [Export]
    public partial class ReservationModuleMainView : UserControl, IView
    {
        public ReservationModuleMainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set true only at the end of UserControl_Loaded and false on unload; Resize does nothing
        /// while it is false.
        /// </summary>
        private bool _loaded = false;
        /// <summary>
        /// Set on the first unload and never reset, so Schedule1_Loaded never resizes again
        /// afterwards.
        /// </summary>
        private bool _unloaded = false;

        private ScrollViewer _controlInternalRegion;

        /// <summary>
        /// Pixel height of one timeline row: a used height of 500 gives 500 / 25 = 20 rows.
        /// </summary>
        private int ROW_SIZE = 25;

        /// <summary>
        /// Null when the DataContext is not a ReservationsViewModel.
        /// </summary>
        public ReservationsViewModel ViewModel => DataContext as ReservationsViewModel;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Builds today's date at midnight so the schedule jumps to the start of today.
            Schedule1.MoveToDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
        }

        private void Resize(double width, double height)
        {
            if (!_loaded)
                return;

            double usedWidth = 0;
            var usedHeight = height;

            // If the horizontal resource scroller was not found, the full width is divided and the
            // height passed in is used.
            if (_controlInternalRegion != null)
            {
                usedWidth = _controlInternalRegion.ActualWidth;
                usedHeight = _controlInternalRegion.ActualHeight;
            }

            try
            {
                // Width left after the scroller, split into 48 and truncated: width 1000 with a 40
                // wide scroller gives 960 / 48 = 20.
                var newIntervalHeight = (int)((width - usedWidth) / 48);
                // The schedule properties are written only when the computed value differs from
                // the current one.
                if (Schedule1.IntervalHeight != newIntervalHeight)
                {
                    Schedule1.IntervalHeight = newIntervalHeight;
                }

                var newTimeLineViewRowCount = (int)(usedHeight / ROW_SIZE);
                if (Schedule1.TimeLineViewRowCount != newTimeLineViewRowCount)
                {
                    Schedule1.TimeLineViewRowCount = newTimeLineViewRowCount;
                }
            }
            catch (Exception)
            {
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_controlInternalRegion == null)
            {
                // Template parts are looked up by name inside Schedule1, so they exist only once
                // the schedule's template has been applied.
                _controlInternalRegion = Manager.VisualTreeHelpers.FindChild<ScrollViewer>(Schedule1, "PART_HorizontalResourceScroller");
                var resourcePanel = Manager.VisualTreeHelpers.FindChild<Syncfusion.UI.Xaml.Schedule.UniformStackPanel>(Schedule1, "resourcePanel");

                resourcePanel.SizeChanged += ResourcePanel_SizeChanged;

                if (_controlInternalRegion != null)
                {
                    _controlInternalRegion.SizeChanged += ControlInternalRegion_SizeChanged;
                }
            }

            // Set after the handlers are hooked, so size changes from here on reach Resize.
            _loaded = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _loaded = false;
            // Cleared so the resource panel's next size change after a reload triggers exactly one
            // resize.
            _firstLoadExecuted = false;
            _unloaded = true;
        }

        /// <summary>
        /// Starts true, so the resource panel does not resize during the first load; only a later
        /// unload arms it.
        /// </summary>
        private bool _firstLoadExecuted = true;

        private void ResourcePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_firstLoadExecuted)
            {
                _firstLoadExecuted = true;
                Resize(Schedule1.ActualWidth, Schedule1.ActualHeight);
            }
        }

        private void Schedule1_Loaded(object sender, RoutedEventArgs e)
        {
            // Resizes only after the scroller was found and before any unload has happened.
            if (_controlInternalRegion != null && !_unloaded)
            {
                Resize(Schedule1.ActualWidth, Schedule1.ActualHeight);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the schedule's actual size rather than the event's new size, so the scroller's
            // size is subtracted consistently.
            Resize(Schedule1.ActualWidth, Schedule1.ActualHeight);
        }

        private void ControlInternalRegion_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the schedule's current cell, host resource and appointment into the view model;
        /// any exception leaves the earlier assignments in place.
        /// </summary>
        private void GatherInformationFromControlEvent(DateTime? selectedDate, object appointment, List<object> resources)
        {
            try
            {
                ViewModel.CurrentCellDate = selectedDate;
                if (resources == null)
                {
                    ViewModel.SelectedHost = null;
                }
                else
                {
                    // Takes the first resource whose TypeName is "Hosts", or null when none
                    // matches; each item is cast to Resource.
                    ViewModel.SelectedHost = (Syncfusion.UI.Xaml.Schedule.Resource)resources.Where(a => ((Syncfusion.UI.Xaml.Schedule.Resource)a).TypeName == "Hosts").FirstOrDefault();
                }

                if (appointment is SchedulerReservationViewModel)
                {
                    // Only reservation view models count as a selection; any other appointment
                    // object clears it.
                    ViewModel.SelectedReservation = (SchedulerReservationViewModel)appointment;
                }
                else
                {
                    ViewModel.SelectedReservation = null;
                }
            }
            catch (Exception)
            {
            }
        }

        private void Schedule1_ContextMenuOpening(object sender, Syncfusion.UI.Xaml.Schedule.ContextMenuOpeningEventArgs e)
        {
            //Disable context menu completely.
            GatherInformationFromControlEvent(e.CurrentSelectedDate, e.Appointment, e.SelectedResource);
            // The selection is gathered before cancelling, so the view model still sees where the
            // user clicked.
            e.Cancel = true;
        }

        private void Schedule1_AppointmentEditorOpening(object sender, Syncfusion.UI.Xaml.Schedule.AppointmentEditorOpeningEventArgs e)
        {
            //Disable appointment editor completely, and when it is needed trigger it by using right triggers
            e.Cancel = true;

            GatherInformationFromControlEvent(e.StartTime, e.Appointment, e.SelectedResource);

            // No reservation under the cursor means a new one is added, otherwise the selected one
            // is edited; each command runs only if CanExecute allows it.
            if (ViewModel.SelectedReservation == null)
            {
                if (ViewModel.AddCommand.CanExecute(null))
                {
                    ViewModel.AddCommand.Execute(null);
                }
            }
            else
            {
                if (ViewModel.EditCommand.CanExecute(null))
                {
                    ViewModel.EditCommand.Execute(null);
                }
            }
        }

        private void Schedule1_AppointmentDeleting(object sender, Syncfusion.UI.Xaml.Schedule.AppointmentDeletingEventArgs e)
        {
            //Disable delete Reservation completely
            e.Cancel = true;
        }

        private void Schedule1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down are swallowed so the keys do not move the schedule's selection.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                e.Handled = true;
                // Resources are passed as null here, so SelectedHost is cleared on Enter.
                GatherInformationFromControlEvent(Schedule1.SelectedDate, Schedule1.SelectedAppointment, null);
                // Runs the schedule's own add or edit command against Schedule1, chosen by whether
                // an appointment is selected.
                if (Schedule1.SelectedAppointment == null)
                {
                    Syncfusion.UI.Xaml.Schedule.ScheduleCommands.AddNewCommand.Execute(Schedule1);
                }
                else
                {
                    Syncfusion.UI.Xaml.Schedule.ScheduleCommands.EditCommand.Execute(Schedule1);
                }
            }
        }
    }
}
