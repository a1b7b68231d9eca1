using SharedLib;
using SharedLib.ViewModels;
using Xunit;

namespace Welvinex.Tests.ViewModels
{
    public class TrackModificationsViewModelTests
    {
        private class RecipientViewModel : TrackModificationsViewModel<NullView>
        {
            private string email;
            private bool isSelected;

            public string Email
            {
                get => email;
                set => SetProperty(ref email, value);
            }

            [IgnorePropertyModification]
            public bool IsSelected
            {
                get => isSelected;
                set => SetProperty(ref isSelected, value);
            }
        }

        [Fact]
        public void ReportsChangeAndForgetsItOnReset()
        {
            var viewModel = new RecipientViewModel();

            viewModel.IsSelected = true;
            Assert.False(viewModel.HasModifications);

            viewModel.Email = "desk@example.com";
            Assert.True(viewModel.HasModifications);

            viewModel.ResetModifications();
            Assert.False(viewModel.HasModifications);
        }
    }
}
