/*
 * Lists registers for editing and maps each one to its Register entity. The list hides registers
 * marked as deleted. Its remove command toggles that mark instead of deleting, but registers still
 * in AddedItems are taken out of the list. New registers get a localized name and the next number,
 * and they are validated at once.
 */
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Manager.Services;

namespace Manager.ViewModels
{
    [Export]
    public class RegistersViewModel : ItemsListViewModelBase<RegisterViewModel, RegistersView>
    {
        [ImportingConstructor]
        public RegistersViewModel(RegistersView view) : base(view)
        {
            IsTrackingModifications = true;
        }

        [Import]
        LocalizationService LocalizationService { get; set; }

        /// <summary>
        /// Registers marked as deleted are hidden first; all others go through the base filter.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            var register = obj as RegisterViewModel;
            if (register != null && register.IsDeleted)
                return false;

            return base.OnFilter(obj);
        }

        protected override void OnRemoveCommand(object parameter)
        {
            var selectedItems = SelectedItems.ToList();
            // Toggling lets the same command both mark and unmark registers.
            selectedItems.ForEach(item => item.IsDeleted = !item.IsDeleted);
            // Registers still in AddedItems are removed outright rather than kept with the mark.
            selectedItems.Where(item => AddedItems.Contains(item)).ToList().ForEach(item => Remove(item));
            // Reapplies OnFilter so that newly marked registers drop out of the view.
            Refresh();
        }

        protected override RegisterViewModel OnCreateNew()
        {
            var newRegister = base.OnCreateNew();
            newRegister.Name = LocalizationService.Loc("NEW");

            // The next number is one above the highest in Items, or 1 when Items is empty; numbers
            // 1, 2 and 5 give 6.
            int maxOrderNumber = Items.Select(x => x.Number).DefaultIfEmpty(0).Max()+1;
            newRegister.Number = maxOrderNumber;
            // Validation runs now, so errors show before the user edits anything.
            newRegister.Validate();
            return newRegister;
        }
    }

    public class RegisterViewModel : ValidateViewModelBase<NullView>, ISourceConverter<Register>
    {
        int id;
        int number;
        string name;
        string macAddress;
        bool isDeleted;
        decimal startCash;
        int? idleTimeout;

        public RegisterViewModel()
        {
        }

        public RegisterViewModel(Register entity)
        {
            FromSource(entity);
        }

        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        /// <summary>
        /// Number must be zero or more.
        /// </summary>
        [Required]
        [Range(0, int.MaxValue)]
        public int Number
        {
            get => number;
            set => SetPropertyAndValidate(ref number, value);
        }

        [Required]
        public string Name
        {
            get => name;
            set => SetPropertyAndValidate(ref name, value);
        }

        /// <summary>
        /// Accepts six two-digit groups of uppercase hexadecimal joined by colons or hyphens, such
        /// as 00:1A:2B:3C:4D:5E. Lowercase letters fail, separators may be mixed, and a null value
        /// passes because the attribute does not check null.
        /// </summary>
        [RegularExpression(@"^([0-9A-F]{2}[:-]){5}([0-9A-F]{2})$")]
        public string MacAddress
        {
            get => macAddress;
            set => SetPropertyAndValidate(ref macAddress, value);
        }

        public int? IdleTimeout
        {
            get => idleTimeout;
            set => SetPropertyAndValidate(ref idleTimeout, value);
        }

        public decimal StartCash
        {
            get => startCash;
            set => SetPropertyAndValidate(ref startCash, value);
        }

        public bool IsDeleted
        {
            get => isDeleted;
            set => SetProperty(ref isDeleted, value);
        }

        public Register ToSource()
        {
            return new Register()
            {
                Id = this.Id,
                Number = Number,
                Name = this.Name,
                MacAddress = this.MacAddress,
                IsDeleted = this.IsDeleted,
                StartCash = StartCash,
                IdleTimeout = this.IdleTimeout,
            };
        }

        /// <summary>
        /// Values go through the setters, so Number, Name, MacAddress, StartCash and IdleTimeout
        /// are validated as they load.
        /// </summary>
        public void FromSource(Register source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            Number = source.Number;
            Name = source.Name;
            MacAddress = source.MacAddress;
            StartCash = source.StartCash;
            IdleTimeout = source.IdleTimeout;
            IsDeleted = source.IsDeleted;
        }
    }
}
