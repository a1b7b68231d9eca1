using System;
using SharedLib;
using SharedLib.ViewModels;
using Xunit;

namespace Welvinex.Tests.ViewModels
{
    public class SelectViewModelBaseTests
    {
        /// <summary>
        /// Runs only where WPF is present: the select view models hold WPF selection and collection view types.
        /// </summary>
        private sealed class WpfFactAttribute : FactAttribute
        {
            public WpfFactAttribute()
            {
                if (Type.GetType("System.Windows.Data.BindingOperations, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                    Skip = "PresentationFramework is not available.";
            }
        }

        private class RegistersViewModel : SelectViewModelBase<string, NullView>
        {
        }

        [WpfFact]
        public void RaisesSelectionChangeWithOldAndNewItems()
        {
            var viewModel = new RegistersViewModel();
            viewModel.InitFrom(new[] { "Front", "Bar" });
            SelectedChangeEventArgs<string> change = null;
            viewModel.SelectedChanged += (sender, e) => change = e;

            viewModel.SelectedItem = "Front";
            viewModel.SelectedItem = "Bar";

            Assert.Equal("Bar", change.Current);
            Assert.Equal("Front", change.Previous);

            viewModel.SelectedItem = "Kitchen";
            Assert.Equal("Bar", viewModel.SelectedItem);
        }
    }
}
