/*
 * Edits one bill profile: a name plus a list of bill rate view models, one of which is the default
 * rate. The default rate stays in Items, but OnFilter returns false for it. FromSource rebuilds
 * the list from a BillProfile entity, giving each non-default rate a palette color, and creates a
 * default rate when the entity has none. ToSource converts every item, default included, back to
 * entities. Adding or editing a rate opens a BillRateEditViewModel dialog that is told which day
 * ranges other rates already use. Every add, remove or accepted edit rebuilds Ranges from all
 * items. Name uniqueness is checked against the parent list.
 */
using Welvinex.DAL.Entities;
using Manager.Controls;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Media;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BillProfileViewModel : ItemsListViewModelBaseOfType<BillRateViewModel, NullView>,
        ISourceConverter<BillProfile>
    {
        #region Field(s)
        private Int32 id;
        private String name;
        private Int32? defaultBillProfileRateId;
        private BillRateViewModel defaultRate;
        /// <summary>
        /// Flattened day ranges of every item, default rate included, recomputed only by
        /// ResetRanges.
        /// </summary>
        private IEnumerable<DayRange> ranges;
        private List<System.Windows.Media.Brush> brushes;
        #endregion
        #region Constructors(s)
        [ImportingConstructor]
        public BillProfileViewModel()
        {
            IsTrackingModifications = true;
            
        }
        #endregion
        #region Import(s)
        [Import]
        private BillProfilesViewModel Parent { get; set; }
        [Import]
        private LocalizationService LocalizationService { get; set; }
        [Import]
        private CompositionService CompositionService { get; set; }
        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        #endregion
        #region Properties
        public Int32 Id
        {
            set { SetProperty(ref id, value); }
            get { return id; }
        }
        [StringLength(45), Required()]
        public String Name
        {
            set { SetPropertyAndValidate(ref name, value); }
            get { return name; }
        }

        public Int32? DefaultBillRateId
        {
            get { return defaultBillProfileRateId; }
            set { SetProperty(ref defaultBillProfileRateId, value); }
        }

        public BillRateViewModel DefaultRate
        {
            get { return defaultRate; }
            set { SetProperty(ref defaultRate, value); }
        }

        public BillProfile Entity { get; set; }

        public IEnumerable<DayRange> Ranges
        {
            get { return ranges; }
            protected set { SetProperty(ref ranges, value); }
        }

        /// <summary>
        /// Six fixed brushes, created on first use, which GetNextBrush cycles through in order.
        /// </summary>
        private List<System.Windows.Media.Brush> Brushes
        {
            get
            {
                if (brushes == null)
                {
                    brushes = new List<System.Windows.Media.Brush>() { System.Windows.Media.Brushes.Red, System.Windows.Media.Brushes.Green, System.Windows.Media.Brushes.Blue, System.Windows.Media.Brushes.Purple, System.Windows.Media.Brushes.Yellow, System.Windows.Media.Brushes.Orange };
                }
                return brushes;
            }
        }
        #endregion
        #region Override(s)
        protected override void OnEditCommand(object parameter)
        {
            var selected = SelectedItem;

            var editView = CompositionService.GetExportedValue<BillRateEditViewModel>();
            // The selected rate's own ranges are left out so it can keep them. Other rates'
            // ranges, including the hidden default rate's, are passed as disallowed.
            editView.EditContext.DisallowedRanges = Items.Where(item => item != selected).SelectMany(x => x.Ranges);
            editView.EditContext.Color = selected.Color;
            // The dialog works on values copied from the selected rate's entity. The selected item
            // changes only when the dialog returns true.
            editView.EditContext.FromSource(selected.Entity);
            if (editView.ShowDialog().GetValueOrDefault())
            {
                selected.FromSource(editView.EditContext.ToSource());
                ResetRanges();
            }
        }
        protected override void OnAddCommand(object parameter)
        {
            var editView = CompositionService.GetExportedValue<BillRateEditViewModel>();
            // A new rate gets the next palette color, charges after 0 and every 1, and may not
            // overlap the ranges of any existing item.
            editView.EditContext.Color = GetNextBrush();
            editView.EditContext.DisallowedRanges = this.Items.SelectMany(x => x.Ranges);
            editView.EditContext.ChargeAfter = 0;
            editView.EditContext.ChargeEvery = 1;
            if (editView.ShowDialog().GetValueOrDefault())
            {
                var billRate = editView.EditContext.ToSource();
                // Links the new rate entity to this profile's Id before it is wrapped in a view
                // model and added.
                billRate.BillProfileId = Id;
                var vm = CompositionService.GetExportedValue<BillRateViewModel>();
                vm.Color = editView.EditContext.Color;
                vm.FromSource(billRate);
                Add(vm);
            }
        }
        /// <summary>
        /// The default rate is excluded by reference; when DefaultRate is null, every non-null rate
        /// passes.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            var model = obj as BillRateViewModel;
            return model != DefaultRate;
        }
        protected override void OnAdded(BillRateViewModel item)
        {
            ResetRanges();
        }
        protected override void OnRemoved(BillRateViewModel item)
        {
            ResetRanges();
        }
        #endregion
        #region Virtual Method(s)

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);
            if (propertyName == nameof(Name))
            {
                // Compares against every profile in the parent list except the one holding the
                // same Entity object. For example, "Standard" and another profile's "standard"
                // match, so Name gets a name-used error.
                if (Parent.Items.Where(x => string.Compare(x.Name, Name, true) == 0 && x.Entity != Entity).Any())
                {
                    AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                }
            }
        }
        #endregion

        public void FromSource(BillProfile source)
        {
            Reset();

            Entity = source ?? throw new ArgumentNullException(nameof(source));
            Id = source.Id;
            Name = source.Name;
            // The query is lazy: the loop below and SingleOrDefault each run it, building fresh
            // view models. Only the non-default ones from the first pass and the default from the
            // second pass are kept. An entity with more than one default rate makes
            // SingleOrDefault throw InvalidOperationException.
            var items = source.BillRates.Select(rate =>
            {
                var vm = CompositionService.GetExportedValue<BillRateViewModel>();
                if (!rate.IsDefault)
                {
                    // The default rate gets no color. Other rates take the brush after the color
                    // of the last item in ItemsView.
                    vm.Color = GetNextBrush();
                }
                vm.FromSource(rate);
                return vm;
            });
            foreach (var i in items.Where(x => !x.IsDefault))
            {
                Add(i);
            }
            var defaultBillRate = items.SingleOrDefault(x => x.IsDefault);
            if (defaultBillRate == null)
            {
                // When the entity has no default rate, one is made that charges every 1 after 0
                // and belongs to this profile's Id.
                defaultBillRate = CompositionService.GetExportedValue<BillRateViewModel>();
                defaultBillRate.IsDefault = true;
                defaultBillRate.BillProfileId = Id;
                defaultBillRate.ChargeEvery = 1;
                defaultBillRate.ChargeAfter = 0;
            }
            DefaultRate = defaultBillRate;
            // The default is added last. It is hidden from the view but stays in Items, so
            // ToSource and ResetRanges include it.
            Add(defaultBillRate);
            Refresh();

        }

        public BillProfile ToSource()
        {
            BillProfile _profile = new BillProfile();
            _profile.Id = Id;
            _profile.Name = Name;
            // Every item is converted, default rate included, into the new entity's rate
            // collection.
            _profile.BillRates.UnionWith(this.Items.Select(x => x.ToSource()));

            return _profile;
        }

        /// <summary>
        /// Picks the palette entry after the last visible item's color. For example, last Blue
        /// (index 2) gives Purple; last Orange (index 5) gives 6 &gt;= 6, so it wraps to Red. A
        /// color not in the palette gives -1, so the result is Red.
        /// </summary>
        private System.Windows.Media.Brush GetNextBrush()
        {
            var last = ItemsView.OfType<BillRateViewModel>().LastOrDefault();
            if (last == null)
            {
                return Brushes.First();
            }
            var index = Brushes.IndexOf(last.Color);
            if (index + 1 >= Brushes.Count)
            {
                return Brushes.First();
            }
            return Brushes[index + 1];
        }


        private void ResetRanges()
        {
            // ToList takes a snapshot so Ranges does not re-query Items each time it is read.
            Ranges = this.Items.SelectMany(x => x.Ranges).ToList();
        }
    }
}
