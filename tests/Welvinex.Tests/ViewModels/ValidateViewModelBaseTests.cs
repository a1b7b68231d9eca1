using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SharedLib.ViewModels;
using Xunit;

namespace Welvinex.Tests.ViewModels
{
    public class ValidateViewModelBaseTests
    {
        private class TaxViewModel : ValidateViewModelBase<NullView>
        {
            private string name;

            [Required]
            [StringLength(5)]
            public string Name
            {
                get => name;
                set => SetPropertyAndValidate(ref name, value);
            }
        }

        [Fact]
        public void RejectsThenAcceptsValuesPerAttributes()
        {
            var viewModel = new TaxViewModel();
            var changed = new List<string>();
            viewModel.ErrorsChanged += (sender, e) => changed.Add(e.PropertyName);

            Assert.False(viewModel.Validate());
            Assert.Single(viewModel.GetErrors(nameof(TaxViewModel.Name)).Cast<string>());

            viewModel.Name = "too long";
            Assert.True(viewModel.HasErrors);
            Assert.Single(viewModel.GetErrors(nameof(TaxViewModel.Name)).Cast<string>());

            viewModel.Name = "VAT";
            Assert.True(viewModel.IsValid);
            Assert.Empty(viewModel.GetErrors(nameof(TaxViewModel.Name)).Cast<string>());
            Assert.All(changed, name => Assert.Equal(nameof(TaxViewModel.Name), name));
        }
    }
}
