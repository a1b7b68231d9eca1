namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the security profiles.
    /// </summary>
    [Export]
    public partial class SecurityProfilesView : UserControl, IView
    {
        public SecurityProfilesView()
        {
            InitializeComponent();
        }
    }
}
