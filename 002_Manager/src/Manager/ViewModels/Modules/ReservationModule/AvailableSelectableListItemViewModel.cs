namespace Manager.ViewModels.Modules.ReservationModule
{
    using SharedLib;

    /// <summary>
    /// A host of the reservation editor: selected for the reservation, and available unless another reservation holds it.
    /// </summary>
    public class AvailableSelectableListItemViewModel : PropertyChangedBase
    {
        private bool isAvailable = true;
        private bool isSelected;

        public HostItemViewModel Item { get; set; }

        public bool IsAvailable
        {
            get => isAvailable;
            set => SetProperty(ref isAvailable, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }

    /// <summary>
    /// A duration the reservation editor offers, in minutes.
    /// </summary>
    public class ReservationInterval
    {
        public int Value { get; set; }

        public string Display { get; set; }
    }
}
