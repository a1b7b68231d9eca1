using System.Windows.Controls;


namespace Manager.Views
{
    /// <summary>
    /// Lógica de interacción de AcceptCancelView.xaml
    /// </summary>
    public partial class AcceptCancelView : UserControl
    {
        public AcceptCancelView()
        {
            // Named XAML elements stay null until InitializeComponent has run.
            this.InitializeComponent();
        }
    }
}
