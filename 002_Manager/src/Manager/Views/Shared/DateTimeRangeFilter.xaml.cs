/*
 * Date and time range filter control carrying no MEF export, so composition never supplies it and
 * it is constructed directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for DateTimeRangeFilter.xaml
    /// </summary>
    public partial class DateTimeRangeFilter : UserControl
    {
        public DateTimeRangeFilter()
        {
            InitializeComponent();
        }
    }
}
