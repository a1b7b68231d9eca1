/*
 * Code-behind for a MEF-exported view that only loads its XAML; each import gets a new instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReservationView : UserControl
    {
        public ReservationView()
        {
            InitializeComponent();
        }
    }
}
