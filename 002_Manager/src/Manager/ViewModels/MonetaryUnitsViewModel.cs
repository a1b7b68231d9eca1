namespace Manager.ViewModels
{
    using System.ComponentModel.Composition;
    using Manager.Services;
    using Manager.Views;
    using SharedLib.ViewModels;

    /// <summary>Monetary Units view model.</summary>
    /// <seealso cref="SharedLib.ViewModels.ItemsListViewModelBaseOfType{Manager.ViewModels.MonetaryUnitViewModel, Manager.Views.MonetaryUnitsView}" />
    [Export]
    public class MonetaryUnitsViewModel : ItemsListViewModelBaseOfType<MonetaryUnitViewModel, MonetaryUnitsView>
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="MonetaryUnitsViewModel"/> class.</summary>
        /// <param name="view">The view.</param>
        [ImportingConstructor]
        public MonetaryUnitsViewModel(MonetaryUnitsView view)
            : base(view)
        {
            // New items are validated, modifications are tracked and item order is updated, all
            // set before any item is loaded.
            this.IsValidatingNewItems = true;
            this.IsTrackingModifications = true;
            this.IsUpdatingItemOrder = true;
        }

        #endregion

        #region Public Properties

        /// <summary>Gets or sets the localization service.</summary>
        /// <value>The localization service.</value>
        [Import]
        private LocalizationService LocalizationService { get; set; }

        /// <summary>Gets or sets the composition service.</summary>
        /// <value>The composition service.</value>
        [Import]
        private CompositionService CompositionService { get; set; }

        #endregion

        #region Overrides

        /// <summary>Called when [create new].</summary>
        /// <returns>MonetaryUnitViewModel.</returns>
        protected override MonetaryUnitViewModel OnCreateNew()
        {
            // New units come from the composition service rather than a constructor call, so their
            // imports are filled.
            return this.CompositionService.GetExportedValue<MonetaryUnitViewModel>();
        }

        #endregion
    }
}
