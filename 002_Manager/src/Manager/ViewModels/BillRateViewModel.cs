using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.Composition;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System.Linq;
using Welvinex.DAL.Entities;
using Manager.Controls;
using System;
using System.Windows.Media;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents a view model for <see cref="BillRate"/> entity.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class BillRateViewModel : ItemsListViewModelBase<BillRateStepViewModel, NullView>, ISourceConverter<BillRate>
    {
        private int id;
        private int billProfileId;

        private decimal startupFee;
        private decimal minimumFee;
        private decimal rate;
        private int charegeEvery;
        private int chargeAfter;
        private BillRateOptionType options;
        private IEnumerable<DayRange> ranges;
        private bool isDefault;


        /// <summary>
        /// FromSource assigns the brush held at that moment to each TimeRange, so a Color set
        /// afterwards does not reach ranges already loaded.
        /// </summary>
        private Brush color = Brushes.Red;

        /// <summary>
        /// Initializes a new instance of the <see cref="BillRateViewModel"/> class.
        /// </summary>
        [ImportingConstructor]
        public BillRateViewModel()
        {
            IsTrackingModifications = true;
            // default sort by minute.
            ItemsView.SortDescriptions.Add(new SortDescription("Minute", ListSortDirection.Ascending));
            // sort view immediately.
            LiveShapingView.IsLiveSorting = true;
        }

        /// <summary>
        /// Gets or sets the <see cref="LocalizationService"/>.
        /// 
        /// This is a MEF dependency.
        /// </summary>
        [Import]
        public LocalizationService LocalizationService
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the <see cref="CompositionService"/>.
        /// 
        /// This is a MEF dependency.
        /// </summary>
        [Import]
        private CompositionService CompositionService
        {
            get;
            set;
        }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        /// <summary>
        /// Gets or sets the bill rate id.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value, "Id"); }
        }
        /// <summary>
        /// Gets or sets the starting fee of the bill rate.
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal StartFee
        {
            get { return startupFee; }
            set { SetPropertyAndValidate(ref startupFee, value, "StartFee"); }
        }
        /// <summary>
        /// Gets or sets the minimum fee of the bill rate.
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal MinimumFee
        {
            get { return minimumFee; }
            set { SetPropertyAndValidate(ref minimumFee, value, "MinimumFee"); }
        }
        /// <summary>
        /// Gets or sets the rate of the bill rate.
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal Rate
        {
            get { return rate; }
            set { SetPropertyAndValidate(ref rate, value, "Rate"); }
        }
        /// <summary>
        /// Gets or sets the recount property of the bill rate.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int ChargeEvery
        {
            get { return charegeEvery; }
            set { SetPropertyAndValidate(ref charegeEvery, value, "ChargeEvery"); }
        }
        /// <summary>
        /// Gets or sets the recount after.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int ChargeAfter
        {
            get { return chargeAfter; }
            set { SetPropertyAndValidate(ref chargeAfter, value, "ChargeAfter"); }
        }
        /// <summary>
        /// Gets or sets enabled bill rate options.
        /// </summary>
        public BillRateOptionType Options
        {
            get { return options; }
            set { SetProperty(ref options, value, "Options"); }
        }
        /// <summary>
        /// Gets or sets a collection of selected ranges.
        /// </summary>
        [Required]
        public IEnumerable<DayRange> Ranges
        {
            get
            {
                // Never returns null, so ToSource and the edit dialog's SelectMany can enumerate
                // without a check; the fallback is a new list on each call, so anything added to
                // it is not kept.
                if(ranges == null)
                {
                    return new List<DayRange>();
                }
                else
                {
                    return ranges;
                }
            }
            set
            {
                SetPropertyAndValidate(ref ranges, value, "Ranges");
            }
        }

        /// <summary>
        /// Gets or sets billing profile id.
        /// </summary>
        public int BillProfileId
        {
            get { return billProfileId; }
            set { SetProperty(ref billProfileId, value, "BillProfileId"); }
        }
        /// <summary>
        /// Gets or sets default state.
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            set { SetProperty(ref isDefault, value, "IsDefault"); }
        }
        /// <summary>
        /// Gets or sets step based state.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsStepBased
        {
            get {
                // IsStepBased is equivalent to BillRateOptionType.StepBased flag.
                return Options == BillRateOptionType.StepBased;
            }
            // Assigning replaces the whole Options value, so any other flag is cleared, and the
            // getter is true only when Options equals StepBased exactly.
            set
            {
                // set option based on value state.
                Options = value ? BillRateOptionType.StepBased : BillRateOptionType.None;
                // IsStepBased has no field of its own, so its change notification is raised here.
                RaisePropertyChanged("IsStepBased");
            }
        }
        /// <summary>
        /// Gets or sets the disallowed ranges.
        /// </summary>
        [IgnorePropertyModification]
        public IEnumerable<DayRange> DisallowedRanges
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the color of the ranges.
        /// </summary>
        [IgnorePropertyModification]
        public Brush Color
        {
            get { return color; }
            set { SetProperty(ref color, value, "Color"); }
        }

        /// <summary>
        /// Gets or sets the entity of this instance.
        /// </summary>
        [IgnorePropertyModification]
        public BillRate Entity { get; set; }

        /// <summary>
        /// Creates a new <see cref="BillRateStepViewModel"/> instance.
        /// </summary>
        /// <returns>A new <see cref="BillRateStepViewModel"/> instance.</returns>
        protected override BillRateStepViewModel OnCreateNew()
        {
            // Steps come from the composition service rather than a constructor so their imports
            // are filled; the NonShared export gives a new instance on each call.
            return CompositionService.GetExportedValue<BillRateStepViewModel>();
        }

        /// <summary>
        /// Called from <see cref="OnCreateNew"/> when <see cref="OnCreateNew"/> returns instance of a new <see cref="BillRateStepViewModel"/>.
        /// </summary>
        /// <param name="item">A new <see cref="BillRateStepViewModel"/> instance.</param>
        protected override void OnInitializeNew(BillRateStepViewModel item)
        {
            // The WithoutValidation setters are used because Parent is only assigned below, and
            // Minute validation reads Parent.Items. Minute becomes the highest existing minute
            // plus one, e.g. steps at 2, 7 and 4 give 8.
            item.MinuteWithoutValidation = NextMinute();
            item.TargetMinuteWithoutValidation = 1;
            item.Parent = this;
        }
        protected override void OnAdded(BillRateStepViewModel item)
        {
            // Parent is set here too, so steps that did not pass through OnInitializeNew can still
            // reach the parent during validation.
            item.Parent = this;
            // The step-based error depends on the number of steps, so it is rechecked whenever a
            // step is added or removed.
            ValidateSteps();
        }

        protected override void OnRemoved(BillRateStepViewModel item)
        {
            base.OnRemoved(item);
            ValidateSteps();
        }
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            // Switching StepBased on or off decides whether an empty step list counts as an error.
            if(args.PropertyName == "Options")
            {
                ValidateSteps();
            }
        }

        /// <summary>
        /// With StepBased set, zero steps puts an empty-message error on Options; otherwise that
        /// error is removed. ErrorsChanged is raised on every call, even when nothing changed.
        /// </summary>
        private void ValidateSteps()
        {
            var error = "Options";
            // if options has StepBased flags.
            if(Options.HasFlag(BillRateOptionType.StepBased))
            {
                // validate
                if (Items.Count() == 0)
                    AddError(error, string.Empty);
                else
                    RemoveError(error);
            }
            else
            {
                RemoveError(error);
            }
            // notify of the error changes.
            RaiseErrorsChanged(error);
        }

        /// <summary>
        /// Initializes the current instance with data from the specified <see cref="BillRate"/> instance.
        /// </summary>
        /// <param name="source">A <see cref="BillRate"/> instance to initialize from.</param>
        public void FromSource(BillRate source)
        {
            // Reset runs before the null check, so a null source throws after the current state
            // has already been reset.
            Reset();
            Entity = source ?? throw new ArgumentNullException("source");
            Id = source.Id;
            StartFee = source.StartFee;
            MinimumFee = source.MinimumFee;
            Rate = source.Rate;
            ChargeEvery = source.ChargeEvery;
            ChargeAfter = source.ChargeAfter;
            // Options is assigned before any steps are added, so with StepBased set the step-count
            // check passes only once AddRange below has supplied the steps.
            Options = source.Options;
            BillProfileId = source.BillProfileId;
            IsDefault = source.IsDefault;

            // ToList materialises the ranges; a deferred Select would build new DayRange and
            // TimeRange objects on each enumeration.
            Ranges = source.Days.Select(day => new DayRange(day.Day, day.Times.Select(times => new TimeRange(times.StartSecond, times.EndSecond)
                                                                        { Color = Color })
                                                       .ToList())).ToList();

            // load sttep entities.
            var steps = source.BillRateSteps.Select(step =>
            {
                // Parent is not set on these steps yet, which is why the step's FromSource avoids
                // validating Minute and TargetMinute.
                var nstep = CompositionService.GetExportedValue<BillRateStepViewModel>();
                nstep.FromSource(step);
                return nstep;
            }).ToList();
            AddRange(steps);
        }
        /// <summary>
        /// Converts current instance into a <see cref="BillRate"/> instance.
        /// </summary>
        /// <returns>A <see cref="BillRate"/> instance.</returns>
        public BillRate ToSource()
        {
            // A new entity is built; the Entity loaded in FromSource is left unchanged.
            var entity = new BillRate()
            {
                Id = Id,
                StartFee = StartFee,
                MinimumFee = MinimumFee,
                Rate = Rate,
                ChargeEvery = ChargeEvery,
                ChargeAfter = ChargeAfter,
                Options = Options,
                BillProfileId = BillProfileId,
                IsDefault = IsDefault
            };

            foreach (var day in Ranges)
            {
                var nday = new BillRatePeriodDay()
                {
                    Day = day.Day,
                    BillRateId = entity.Id,
                };
                // Times and BillRateSteps are filled with UnionWith, so entries equal under the
                // entity's equality are kept once.
                nday.Times.UnionWith(day.Ranges.Select(x => new BillRatePeriodDayTime()
                {
                    StartSecond = x.StartSecond,
                    EndSecond = x.EndSecond
                }));
                entity.Days.Add(nday);
            }

            entity.BillRateSteps.UnionWith(Items.Select(x => x.ToSource()));

            // Each step's own BillRateId is overwritten, so every step points at this rate's Id.
            foreach (var step in entity.BillRateSteps)
                step.BillRateId = entity.Id;


            return entity;
        }

        private int NextMinute()
        {
            // The ordering puts the highest minute last; an empty list gives 1, the lowest value
            // Minute allows.
            var data = from x in Items.Select(x => x.Minute) orderby x ascending select x;
            if (data.Count() > 0)
                return data.Last() + 1;
            else
                return 1;
        }
        /// <summary>
        /// Gets the largest minute value out of entire collection of items.
        /// </summary>
        /// <returns>An integer.</returns>
        internal int LargestMinute()
        {
            // An empty list gives 0. A LoopTo step's target must be below this value.
            var data = (from x in Items.Select(x => x.Minute)
                       orderby x ascending 
                       select x);
            if (data.Count() > 0)
                return data.Last();
            else
                return 0;
        }
    }

    /// <summary>
    /// Represents a view model for <see cref="BillRateStep"/> entity.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class BillRateStepViewModel : ValidateViewModelBase<NullView>, ISourceConverter<BillRateStep>
    {
        private int id;
        private int minute;
        private int targetMinute;
        private int billRateId;

        private BillRateStepAction action;
        private decimal charge;
        private decimal rate;

        /// <summary>
        /// Initializes a new instance of the <see cref="BillRateStepViewModel"/> class.
        /// </summary>
        [ImportingConstructor]
        public BillRateStepViewModel()
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="LocalizationService"/>.
        /// 
        /// This is a MEF dependency.
        /// </summary>
        [Import]
        private LocalizationService LocalizationService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bill rate step id.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value, "Id"); }
        }
        /// <summary>
        /// Gets or sets the minute that triggers the step.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int Minute
        {
            get { return minute; }
            set { SetPropertyAndValidate(ref minute, value, "Minute"); }
        }
        /// <summary>
        /// Gets or sets the minute value without validation.
        /// </summary>
        public int MinuteWithoutValidation
        {
            get { return minute; }
            // Raises "Minute" so bindings to Minute refresh even though validation is skipped.
            set { SetProperty(ref minute, value, "Minute"); }
        }
        public int TargetMinuteWithoutValidation
        {
            get { return targetMinute; }
            set { SetProperty(ref targetMinute, value, "TargetMinute"); }
        }

        /// <summary>
        /// Gets or sets the bind action.
        /// </summary>
        public BillRateStepAction ActionBindValue
        {
            get { return action; }
            set
            {
                // must set it manually to ensure to trigger setter.
                Action = value;
                // revalidate targetminute together with this which is required to be not greater than or equal to the greatest minute.
                ValidateProperty(targetMinute, "TargetMinute");
            }

        }
        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        public BillRateStepAction Action
        {
            get { return action; }
            set
            {
                SetProperty(ref action, value, "Action");
                // IsLoopTo and IsCharge are derived from Action, so they are announced whenever
                // Action is assigned.
                RaisePropertyChanged("IsLoopTo");
                RaisePropertyChanged("IsCharge");
            }
        }
        /// <summary>
        /// Gets or sets the charge.
        /// </summary>
        public decimal Charge
        {
            get { return charge; }
            set { SetPropertyAndValidate(ref charge, value, "Charge"); }
        }
        /// <summary>
        /// Gets or sets the rate.
        /// </summary>
        public decimal Rate
        {
            get { return rate; }
            set { SetPropertyAndValidate(ref rate, value, "Rate"); }
        }
        /// <summary>
        /// Gets or sets the target minute.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int TargetMinute
        {
            get { return targetMinute; }
            set { SetPropertyAndValidate(ref targetMinute, value, "TargetMinute"); }
        }
        /// <summary>
        /// Gets or sets the bill rate id.
        /// </summary>
        public int BillRateId
        {
            get { return billRateId; }
            set { SetProperty(ref billRateId, value, "BillRateId"); }
        }

        /// <summary>
        /// Gets a value indicating whether the bill rate step is action type of LoopTo.
        /// </summary>
        public bool IsLoopTo
        {
            get { return Action == BillRateStepAction.LoopTo; }
        }
        /// <summary>
        /// Gets a value indicating whether the bill rate step is of action type of Charge.
        /// </summary>
        public bool IsCharge
        {
            get { return Action == BillRateStepAction.Charge; }
        }

        /// <summary>
        /// Gets or sets the parent object.
        /// </summary>
        public BillRateViewModel Parent { get; set; }

        /// <summary>
        /// Initializes the current instance with data from the specified <see cref="BillRateStep"/> instance.
        /// </summary>
        /// <param name="source">A <see cref="BillRateStep"/> instance to initialize from.</param>
        public void FromSource(BillRateStep source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            Id = source.Id;
            // Minute and TargetMinute bypass validation because Parent is still null when this
            // runs, and their checks read Parent. Charge and Rate may validate, since their checks
            // never touch Parent.
            MinuteWithoutValidation = source.Minute;
            Action = source.Action;
            Charge = source.Charge;
            Rate = source.Rate;
            TargetMinuteWithoutValidation = source.TargetMinute;
            BillRateId = source.BillRateId;
        }
        /// <summary>
        /// Converts current instance into a <see cref="BillRateStep"/> instance.
        /// </summary>
        /// <returns>A <see cref="BillRateStep"/> instance.</returns>
        public BillRateStep ToSource()
        {
            BillRateStep entity = new BillRateStep()
            {
                Id = Id,
                Minute = MinuteWithoutValidation,
                Action = Action,
                Charge = Charge,
                Rate = Rate,
                TargetMinute = TargetMinute,
                BillRateId = BillRateId
            };
            return entity;
        }
        /// <summary>
        /// Runs after the base validation and adds cross-step rules; Minute always needs a non-null
        /// Parent, and TargetMinute needs one when the action is LoopTo.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);
            if (propertyName == "Minute")
            {
                // ensure that minute value is not used by another step.
                if(Parent.Items.Any(x => x.Minute == Minute && x != this)) {
                    AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                }
            }
            // The target minute matters only for LoopTo; for other actions its errors are cleared.
            if(propertyName == "TargetMinute")
            {
                // remove error, we do not care.
                if (!IsLoopTo)
                    RemoveError(propertyName);
                else
                {
                    // A loop target must differ from the step's own minute and be strictly below
                    // the largest minute. With steps at 1, 5 and 10, a target of 10 is rejected,
                    // and 5 is rejected for the step at 5.
                    var value1 = TargetMinute;
                    var value2 = Parent.LargestMinute();

                    if (value1 == Minute)
                    {
                        AddError(propertyName, LocalizationService.Loc("VE_INVALID_VALUE"));
                    }

                    if(value1 >= value2)
                    {
                        AddError(propertyName, LocalizationService.Loc("VE_INVALID_VALUE"));
                    }
                }
            }
        }
    }
}
