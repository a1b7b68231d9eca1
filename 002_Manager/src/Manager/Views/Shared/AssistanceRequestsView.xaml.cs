/*
 * Exports the assistance requests view with MEF's default creation policy, so it is usually
 * shared.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    [Export]
    public partial class AssistanceRequestsView : UserControl, IView
    {
        public AssistanceRequestsView()
        {
            InitializeComponent();
        }
    }
}
