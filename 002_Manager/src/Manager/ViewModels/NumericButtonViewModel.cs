using System.Windows.Input;

namespace Manager.ViewModels
{
    /// <summary>
    /// A button of the numpad: the key it sends and its place in the numpad's grid.
    /// </summary>
    public class NumericButtonViewModel
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public int RowSpan { get; set; } = 1;

        public Key Key { get; set; }

        public string DisplayValue { get; set; }

        public bool IsDefault { get; set; }
    }
}
