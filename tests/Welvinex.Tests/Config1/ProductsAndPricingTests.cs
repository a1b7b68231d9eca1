using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager.ViewModels;
using Welvinex.DAL.Entities;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.Config1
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
        public async Task BillProfileWithTwoRatesRoundTrips()
        {
            var profile = new BillProfile { Name = "Standard" };
            profile.BillRates.Add(new BillRate { IsDefault = true, Rate = 3, ChargeEvery = 1 });
            var night = new BillRate { Rate = 1.5m, StartFee = 0.5m, ChargeEvery = 5, ChargeAfter = 10, Options = BillRateOptionType.StepBased };
            var monday = new BillRatePeriodDay { Day = DayOfWeek.Monday };
            monday.Times.Add(new BillRatePeriodDayTime { StartSecond = 0, EndSecond = 6 * 3600 });
            night.Days.Add(monday);
            night.BillRateSteps.Add(new BillRateStep { Minute = 30, Action = BillRateStepAction.Charge, Charge = 1 });
            profile.BillRates.Add(night);

            await _service.BillProfileAddAsync(profile);

            Assert.NotEqual(0, profile.Id);
            var read = (await _service.BillProfileGetAsync()).Single();
            Assert.Equal("Standard", read.Name);
            Assert.Equal(3, read.BillRates.Single(x => x.IsDefault).Rate);
            var readNight = read.BillRates.Single(x => !x.IsDefault);
            Assert.Equal(new object[] { 1.5m, 0.5m, 5, 10 }, new object[] { readNight.Rate, readNight.StartFee, readNight.ChargeEvery, readNight.ChargeAfter });
            Assert.Equal(6 * 3600, readNight.Days.Single(x => x.Day == DayOfWeek.Monday).Times.Single().EndSecond);
            Assert.Equal(30, readNight.BillRateSteps.Single().Minute);

            read.Name = "Weekday";
            read.BillRates.Remove(readNight);
            await _service.BillProfileUpdateAsync(read);

            var updated = (await _service.BillProfileGetAsync()).Single();
            Assert.Equal("Weekday", updated.Name);
            Assert.True(updated.BillRates.Single().IsDefault);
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
        public void EmptyProductNameAndNegativeUserPriceAreRefused()
        {
            var product = new ProductEditProxyViewModel { Name = "Cola" };
            Assert.True(product.IsValid);
            product.Name = "";
            Assert.False(product.IsValid);

            var price = new ProductUserPriceViewModel { Price = 0 };
            Assert.True(price.IsValid);
            price.Price = -1;
            Assert.False(price.IsValid);
        }
    }
}
