// Stand-in for the scheduler of Syncfusion.SfSchedule.WPF (Syncfusion.UI.Xaml.Schedule): the appointments of the shown day
// in a list under the resources, the day moved back or forth by the header's buttons; a double click or the add and edit
// commands ask for the appointment editor, the context menu and the Delete key ask their handlers first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.UI.Xaml.Schedule
{
    public class Resource
    {
        public string TypeName { get; set; }
        public string ResourceName { get; set; }
        public string DisplayName { get; set; }

        public override string ToString() => DisplayName ?? ResourceName;
    }

    public class ResourceType
    {
        public string TypeName { get; set; }
        public ObservableCollection<object> ResourceCollection { get; set; } = new ObservableCollection<object>();
    }

    public class ScheduleAppointment
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public string Notes { get; set; }
        public ObservableCollection<object> ResourceCollection { get; set; } = new ObservableCollection<object>();

        public override string ToString() => $"{StartTime:t} - {EndTime:t}  {Subject}  ({string.Join(", ", ResourceCollection)})";
    }

    public class ScheduleAppointmentCollection : ObservableCollection<ScheduleAppointment>
    {
    }

    public class UniformStackPanel : StackPanel
    {
    }

    /// <summary>
    /// Commands of the scheduler given as their parameter.
    /// </summary>
    public static class ScheduleCommands
    {
        public static readonly ICommand AddNewCommand = new ScheduleCommand(schedule => schedule.OpenEditor(null));
        public static readonly ICommand EditCommand = new ScheduleCommand(schedule => schedule.OpenEditor(schedule.SelectedAppointment));

        private sealed class ScheduleCommand : ICommand
        {
            private readonly Action<SfSchedule> execute;

            public ScheduleCommand(Action<SfSchedule> execute)
            {
                this.execute = execute;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => parameter is SfSchedule;

            public void Execute(object parameter) => execute((SfSchedule)parameter);
        }
    }

    public class ContextMenuOpeningEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public object Appointment { get; set; }
        public DateTime? CurrentSelectedDate { get; set; }
        public List<object> SelectedResource { get; set; }
    }

    public class AppointmentEditorOpeningEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public object Appointment { get; set; }
        public DateTime? StartTime { get; set; }
        public List<object> SelectedResource { get; set; }
    }

    public class AppointmentDeletingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public object Appointment { get; set; }
    }

    public class SfSchedule : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSchedule),
            new PropertyMetadata(null, (d, e) => ((SfSchedule)d).appointments.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty ResourceProperty = DependencyProperty.Register(nameof(Resource), typeof(string), typeof(SfSchedule),
            new PropertyMetadata(null, (d, e) => ((SfSchedule)d).ShowResources()));

        public static readonly DependencyProperty ScheduleResourceTypeCollectionProperty = DependencyProperty.Register(nameof(ScheduleResourceTypeCollection), typeof(IEnumerable<ResourceType>), typeof(SfSchedule),
            new PropertyMetadata(null, (d, e) => ((SfSchedule)d).ShowResources()));

        private readonly ListBox appointments = new ListBox();
        private readonly ListBox resources = new ListBox();
        private readonly TextBlock dateText = new TextBlock();

        public SfSchedule()
        {
            resources.SelectionMode = SelectionMode.Single;
            var resourceItemsPanel = new FrameworkElementFactory(typeof(StackPanel));
            resourceItemsPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            resources.ItemsPanel = new ItemsPanelTemplate(resourceItemsPanel);
            resources.MouseDoubleClick += (sender, e) => OpenEditor(null);
            appointments.MouseDoubleClick += (sender, e) => OpenEditor(SelectedAppointment);
            var panel = new DockPanel();
            var previous = new Button { Content = "<" };
            var next = new Button { Content = ">" };
            previous.Click += (sender, e) => MoveToDate(SelectedDate.Value.AddDays(-1));
            next.Click += (sender, e) => MoveToDate(SelectedDate.Value.AddDays(1));
            var resourcePanel = new UniformStackPanel { Name = "resourcePanel" };
            resourcePanel.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { previous, dateText, next } });
            resourcePanel.Children.Add(resources);
            DockPanel.SetDock(resourcePanel, Dock.Top);
            panel.Children.Add(resourcePanel);
            panel.Children.Add(appointments);
            Content = panel;
            MoveToDate(DateTime.Today);
        }

        public new event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening;

        public event EventHandler<AppointmentEditorOpeningEventArgs> AppointmentEditorOpening;

        public event EventHandler<AppointmentDeletingEventArgs> AppointmentDeleting;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary>
        /// Gets or sets the type name of the resources shown.
        /// </summary>
        public string Resource { get => (string)GetValue(ResourceProperty); set => SetValue(ResourceProperty, value); }

        public IEnumerable<ResourceType> ScheduleResourceTypeCollection { get => (IEnumerable<ResourceType>)GetValue(ScheduleResourceTypeCollectionProperty); set => SetValue(ScheduleResourceTypeCollectionProperty, value); }

        public int IntervalHeight { get; set; }

        public int TimeLineViewRowCount { get; set; }

        /// <summary>
        /// Gets the shown day.
        /// </summary>
        public DateTime? SelectedDate { get; private set; }

        public ScheduleAppointment SelectedAppointment => appointments.SelectedItem as ScheduleAppointment;

        /// <summary>
        /// Shows the appointments of the day of the date.
        /// </summary>
        public void MoveToDate(DateTime date)
        {
            SelectedDate = date.Date;
            dateText.Text = date.ToLongDateString();
            appointments.Items.Filter = x => x is ScheduleAppointment a && a.StartTime < date.Date.AddDays(1) && a.EndTime > date.Date;
        }

        private void ShowResources()
        {
            resources.ItemsSource = ScheduleResourceTypeCollection?.FirstOrDefault(x => x.TypeName == Resource)?.ResourceCollection;
        }

        private List<object> SelectedResources(ScheduleAppointment appointment)
        {
            if (appointment != null)
                return appointment.ResourceCollection.ToList();
            return resources.SelectedItem == null ? null : new List<object> { resources.SelectedItem };
        }

        internal void OpenEditor(ScheduleAppointment appointment)
        {
            var args = new AppointmentEditorOpeningEventArgs
            {
                Appointment = appointment,
                StartTime = appointment?.StartTime ?? SelectedDate.Value.Add(DateTime.Now.TimeOfDay),
                SelectedResource = SelectedResources(appointment),
            };
            AppointmentEditorOpening?.Invoke(this, args);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var args = new ContextMenuOpeningEventArgs { Appointment = SelectedAppointment, CurrentSelectedDate = SelectedDate, SelectedResource = SelectedResources(SelectedAppointment) };
            ContextMenuOpening?.Invoke(this, args);
            e.Handled = args.Cancel;
            base.OnContextMenuOpening(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key != Key.Delete || SelectedAppointment == null)
                return;

            var args = new AppointmentDeletingEventArgs { Appointment = SelectedAppointment };
            AppointmentDeleting?.Invoke(this, args);
            if (!args.Cancel && ItemsSource is IList list)
                list.Remove(args.Appointment);
            e.Handled = true;
        }
    }
}
