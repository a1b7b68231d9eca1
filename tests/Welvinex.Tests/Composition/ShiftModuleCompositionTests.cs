using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using Manager.Services;
using Manager.ViewModels;
using SharedLib.ViewModels;
using Xunit;

namespace Welvinex.Tests.Composition
{
    public class ShiftModuleCompositionTests
    {
        /// <summary>
        /// The shift module imports the payment method locator with exactly one exporter. The module's own type holds
        /// view models of WPF views and cannot load here, so its import is read from the contract it names.
        /// </summary>
        [Fact]
        public void TheEntityLocatorIsTheOnlyPartExportingThePaymentMethodLocatorTheShiftModuleImports()
        {
            var import = new ContractBasedImportDefinition(
                AttributedModelServices.GetContractName(typeof(IViewModelLocator<PaymentMethodViewModel>)),
                AttributedModelServices.GetTypeIdentity(typeof(IViewModelLocator<PaymentMethodViewModel>)),
                null, ImportCardinality.ExactlyOne, false, false, CreationPolicy.Any);

            var exporters = LoadableTypes(typeof(EntityViewModelLocatorService).Assembly)
                .Where(type => Exports(type, import))
                .ToList();

            Assert.Equal(new[] { typeof(EntityViewModelLocatorService) }, exporters);
        }

        /// <summary>
        /// Tells whether the type is a part exporting what the import asks; types that need WPF cannot load here.
        /// </summary>
        private static bool Exports(Type type, ImportDefinition import)
        {
            try
            {
                return new TypeCatalog(type).GetExports(import).Any();
            }
            catch (Exception ex) when (ex is TypeLoadException || ex is FileNotFoundException)
            {
                return false;
            }
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null).ToArray();
            }
        }
    }
}
