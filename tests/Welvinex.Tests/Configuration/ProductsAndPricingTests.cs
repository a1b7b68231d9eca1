using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager.ViewModels;
using Welvinex.DAL.Entities;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.Configuration
{
    /// <summary>
    /// The products, pricing and payment sections of the configuration: what their view models make, saved through the
    /// service calls the configuration module makes, against the server stand-in.
    /// </summary>
    public class ProductsAndPricingTests : StandInTestsBase
    {
        [Fact]
        public async Task ProductWithTaxUserPriceAndBundleIsSavedAndReadBack()
        {
            var vat = new Tax { Name = "VAT", Value = 20 };
            await _service.TaxUpdateAsync(new[] { vat });
            var group = new ProductGroup { Name = "Drinks" };
            await _service.ProductGroupAddAsync(group);
            var cola = new Product { Name = "Cola", Price = 2, ProductGroupId = group.Id };
            await _service.ProductAddAsync(cola);

            var tax = new ProductTaxViewModel(new ProductTax { TaxId = vat.Id, IsEnabled = true });
            var userPrice = new ProductUserPriceViewModel { UserGroupId = 7, Price = 1.5m, IsEnabled = true };
            var bundled = new BundledProductViewModel { ProductId = cola.Id, Quantity = 2, Price = cola.Price };
            var bundledPrice = new BundleProductUserPriceViewModel { UserGroupId = 7, Price = 1.5m, BundleProduct = bundled };
            var bundle = new ProductBundle { Name = "Two colas", Price = bundled.TotalPrice, ProductGroupId = group.Id };
            bundle.Taxes.Add(tax.ToSource());
            bundle.UserGroupPrices.Add(userPrice.ToSource());
            var bundleProduct = bundled.ToSource();
            bundleProduct.UserPrices.Add(bundledPrice.ToSource());
            bundle.BundledProducts.Add(bundleProduct);

            await _service.ProductAddAsync(bundle);

            Assert.NotEqual(0, bundle.Id);
            var read = Assert.IsType<ProductBundle>(await _service.ProductGetAsync(bundle.Id));
            Assert.Equal(4, read.Price);
            Assert.Equal(vat.Id, new ProductTaxViewModel(read.Taxes.Single()).TaxId);
            var readPrice = new ProductUserPriceViewModel(read.UserGroupPrices.Single());
            Assert.Equal(7, readPrice.UserGroupId);
            Assert.Equal(1.5m, readPrice.Price);
            var readBundled = new BundledProductViewModel(read.BundledProducts.Single());
            Assert.Equal(cola.Id, readBundled.ProductId);
            Assert.Equal(2, readBundled.Quantity);
            Assert.Equal(4, readBundled.TotalPrice);
            Assert.Equal(1.5m, read.BundledProducts.Single().UserPrices.Single().Price);
            Assert.Equal(new[] { "Cola", "Two colas" }, (await _service.ProductGetBasicAsync()).Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public async Task DeletedProductKeepsItsPartsAndOnlyAGroupWithoutLiveProductsIsRemoved()
        {
            var group = new ProductGroup { Name = "Snacks" };
            await _service.ProductGroupAddAsync(group);
            var chips = new Product { Name = "Chips", Price = 3, ProductGroupId = group.Id };
            chips.UserGroupPrices.Add(new ProductUserPrice { UserGroupId = 1, Price = 2 });
            await _service.ProductAddAsync(chips);

            await Assert.ThrowsAnyAsync<Exception>(() => _service.ProductGroupRemoveAsync(group.Id));
            Assert.Single(await _service.ProductGroupGetAsync());

            // The configuration marks a product deleted with a basic update of the entity it read without its parts.
            await _service.ProductUpdateBasicAsync(new Product { Id = chips.Id, Name = "Chips", Price = 3, ProductGroupId = group.Id, IsDeleted = true });

            var read = await _service.ProductGetAsync(chips.Id);
            Assert.True(read.IsDeleted);
            Assert.Equal(2, read.UserGroupPrices.Single().Price);
            await _service.ProductGroupRemoveAsync(group.Id);
            Assert.Empty(await _service.ProductGroupGetAsync());
        }

        [Fact]
        public async Task TimePriorityIsKeptAsTheUseOrderOfTimeOffers()
        {
            var hour = new ProductTime { Name = "Hour", Minutes = 60, UseOrder = 0 };
            var day = new ProductTime { Name = "Day", Minutes = 600, UseOrder = 1 };
            await _service.ProductAddAsync(hour);
            await _service.ProductAddAsync(day);

            await _service.ProductPrioritySetAsync(new Dictionary<int, int> { { hour.Id, 1 }, { day.Id, 0 } });

            var read = (await _service.ProductGetBasicAsync()).OfType<ProductTime>().OrderBy(x => x.UseOrder);
            Assert.Equal(new[] { "Day", "Hour" }, read.Select(x => x.Name));
        }

        [Fact]
        public async Task PresetOrderChangedIsKept()
        {
            var presets = new[] { new PresetTimeSaleViewModel { Value = 30, DisplayOrder = 0 }, new PresetTimeSaleViewModel { Value = 60, DisplayOrder = 1 } };
            foreach (var preset in presets)
            {
                var entity = preset.ToSource();
                await _service.PresetTimeSaleAddAsync(entity);
                preset.FromSource(entity);
            }

            presets[0].DisplayOrder = 1;
            presets[1].DisplayOrder = 0;
            foreach (var preset in presets)
            {
                await _service.PresetTimeSaleUpdateAsync(preset.ToSource());
            }

            var read = (await _service.PresetTimeSaleGetAsync()).OrderBy(x => x.DisplayOrder);
            Assert.Equal(new[] { 60, 30 }, read.Select(x => x.Value));
        }

        [Fact]
        public async Task TaxesAreSavedAsAWholeList()
        {
            var vat = new Tax { Name = "VAT", Value = 20 };
            var service = new Tax { Name = "Service", Value = 5 };
            await _service.TaxUpdateAsync(new[] { vat, service });
            Assert.NotEqual(vat.Id, service.Id);

            vat.Value = 18;
            await _service.TaxUpdateAsync(new[] { vat });

            var read = Assert.Single(await _service.TaxGetAsync());
            Assert.Equal(vat.Id, read.Id);
            Assert.Equal(18, read.Value);
        }

        [Fact]
        public void NegativeUserPriceIsRefused()
        {
            var price = new ProductUserPriceViewModel { Price = 0 };
            Assert.True(price.IsValid);
            price.Price = -1;
            Assert.False(price.IsValid);
        }
    }
}
