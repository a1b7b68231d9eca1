/*
 * Edits a provider's options as a list of key/value rows, each SmsProviderOptionViewModel filled
 * by FromSource from an option's metadata and its current value. The list folds row state into its
 * own: it counts as changed or invalid if any row is, and validation and resets are pushed down to
 * every row. ToSource flattens the rows back into a key-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Input;
using SharedLib;
using SharedLib.ViewModels;
using Manager.Views;
using Manager.Services;
using SharedLib.Plugins;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net.NetworkInformation;
using Welvinex.Web.Api.Models;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SmsProviderViewModel : ItemsListViewModelBaseOfType<SmsProviderOptionViewModel, NullView>, ISourceConverter<Dictionary<string, string>>
    {
        private PaymentProviderMetadataModel smsProvider;

        [ImportingConstructor]
        public SmsProviderViewModel()
        {
            // The overrides below add each row's own modification and validity flags on top of
            // this list-level tracking.
            IsTrackingModifications = true;
            IsItemsPropertyChangeTracking = true;
        }

        [IgnorePropertyModification]
        public PaymentProviderMetadataModel SmsProvider
        {
            get { return smsProvider; }
            set { SetProperty(ref smsProvider, value); }
        }

        [IgnorePropertyModification]
        public override bool HasModifications
        {
            // With no rows this falls back to the base flag alone.
            get { return base.HasModifications || Items.Any(a => a.HasModifications); }
        }

        [IgnorePropertyModification]
        public override bool IsValid
        {
            // One invalid row makes the whole list invalid. With no rows, only the base result
            // counts.
            get { return base.IsValid && Items.Where(a => a.IsValid == false).Count() == 0; }
        }

        public override bool Validate()
        {
            // Rows are validated first so each row's Value error is set before the base check.
            // ToList takes a snapshot of Items for the ForEach call.
            Items.ToList().ForEach(a => a.Validate());

            return base.Validate();
        }
        public override void ResetValidation()
        {
            Items.ToList().ForEach(a => a.ResetValidation());

            base.ResetValidation();
        }

        protected override void OnResetModifications()
        {
            // The list's own state is reset before the rows, so HasModifications reads false only
            // once every row is reset too.
            base.OnResetModifications();

            Items.ToList().ForEach(a => a.ResetModifications());
        }

        protected override void OnItemErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            base.OnItemErrorsChanged(sender, e);

            // A row's error change is raised again for the list with a null property name, so
            // bindings on the list as a whole can re-read the combined IsValid.
            RaiseErrorsChanged(null);
        }

        public Dictionary<string, string> ToSource()
        {
            var dict = new Dictionary<string, string>();

            foreach(var item in Items)
            {
                // Dictionary.Add throws ArgumentException when two rows share a Key, and
                // ArgumentNullException for a null Key.
                dict.Add(item.Key, item.Value);
            }

            return dict;
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SmsProviderOptionViewModel : TrackModificationsViewModel<NullView>, ISourceConverter<KeyValuePair<Microsoft.Extensions.Options.StoreOptionMetadata,Microsoft.Extensions.Options.StoreOptionReadValue>>
    {
        private string key;
        private string name;
        private string value;
        private List<ProviderDropDownOption> allowedValues;

        public override void ResetValidation()
        {
            base.ResetValidation();
            // Value is the only [Required] property, so its errors-changed event is raised after
            // the reset to let a bound Value field refresh.
            RaiseErrorsChanged("Value");
        }

        public string Key
        {
            get { return key; }
            set { SetProperty(ref key, value); }
        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        [Required]
        public string Value
        {
            get { return value; }
            // Validated on every set, so a null or empty value makes the row invalid at once,
            // including when FromSource copies it in.
            set { SetPropertyAndValidate(ref this.value, value); }
        }

        [IgnorePropertyModification]
        public List<ProviderDropDownOption> AllowedValues
        {
            get { return allowedValues; }
            set { SetProperty(ref allowedValues, value); }
        }

        public void FromSource(KeyValuePair<Microsoft.Extensions.Options.StoreOptionMetadata, Microsoft.Extensions.Options.StoreOptionReadValue> source)
        {
            this.Key = source.Key.Key;
            this.Name = source.Key.Name;
            this.Value = source.Value.Value;
            // Each allowed value is copied into a new ProviderDropDownOption, so the row holds its
            // own list instead of the metadata objects.
            this.AllowedValues = source.Key.AllowedValues.Select(a => new ProviderDropDownOption()
            {
                Value = a.Value,
                Name = a.Name,
            }).ToList();
        }
    }
}
