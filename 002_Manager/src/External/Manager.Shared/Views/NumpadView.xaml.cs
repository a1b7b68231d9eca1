/*
 * Keypad view whose NumpadViewModel is injected by MEF through the constructor before its XAML is
 * initialised.
 */
using Manager.ViewModels;
using System.ComponentModel.Composition;

namespace Manager.Views
{
    [Export]
    public partial class NumpadView
    {
        #region ImportingConstructor

        [ImportingConstructor]
        public NumpadView(NumpadViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }

        #endregion ImportingConstructor
    }
}
