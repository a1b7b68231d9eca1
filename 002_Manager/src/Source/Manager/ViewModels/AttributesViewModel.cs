/*
 * Lists attribute view models for editing, with modification tracking on, and adds name rules when
 * an item's Name errors change. A Name containing any whitespace character gets a whitespace
 * error. Failing that, a Name that matches another item's name, ignoring case, gets a name-used
 * error. After either error the base handler is skipped; otherwise it runs as usual.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using Manager.Services;
using Manager.Views;
using SharedLib.Plugins;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    public class AttributesViewModel : ItemsListViewModelBaseOfType<AttributeViewModel, AttributesView>
    {
        #region Constructor(s)
        [ImportingConstructor]
        public AttributesViewModel(AttributesView view) : base(view)
        {
            IsTrackingModifications = true;
        }
        #endregion
        #region Import(s)
        [Import]
        private LocalizationService LocalizationService { get; set; }
        #endregion
        #region Override(s)
        protected override AttributeViewModel OnCreateNew()
        {
            var vm = new AttributeViewModel();
            // Validating at once flags the empty required Name, so a new row starts out invalid.
            vm.Validate();
            return vm;
        }
        protected override void OnItemErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            var model = sender as AttributeViewModel;
            if (e.PropertyName == nameof(AttributeViewModel.Name))
            {
                if (model.Name != null)
                {
                    if (model.Name.ToCharArray().Any(c => char.IsWhiteSpace(c)) == true)
                    {
                        model.AddError(e.PropertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));
                        return;
                    }
                }
                // With ignoreCase true, "Price" against an existing "price" compares as 0 and
                // gives the error; the item itself is excluded by reference.
                if (Items.Where(x => x != sender && String.Compare(x.Name, model.Name, true) == 0).Count() > 0)
                {
                    model.AddError(e.PropertyName, LocalizationService.Loc("VE_NAME_USED"));
                    return;
                }
            }
            base.OnItemErrorsChanged(sender, e);
        }
        #endregion
    }
}
