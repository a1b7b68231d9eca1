using SharedLib;

namespace Manager.ViewModels
{
    /// <summary>
    /// Host of a reservation.
    /// </summary>
    public class HostItemViewModel : PropertyChangedBase
    {
        private int id;
        private string name;
        private int number;

        public int Id { get => id; set => SetProperty(ref id, value); }

        public string Name { get => name; set => SetProperty(ref name, value); }

        public int Number { get => number; set => SetProperty(ref number, value); }
    }
}
