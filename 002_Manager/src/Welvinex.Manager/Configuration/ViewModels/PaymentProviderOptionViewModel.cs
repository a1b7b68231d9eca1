/*
 * Holds one provider option as Key, display Name and Value, with modification tracking. Value is
 * required and is re-validated on every set. FromSource takes Key and Name from the option
 * metadata and Value from the value that was read. Option lists such as the one in the edit dialog
 * add up HasModifications and IsValid over these items.
 */
using Microsoft.Extensions.Options;
using SharedLib;
using SharedLib.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentProviderOptionViewModel : TrackModificationsViewModel<NullView>
    {
        private string key;
        private string name;
        private string value;

        public string Key
        {
            get
            {
                return this.key;
            }
            set
            {
                this.SetProperty(ref this.key, value);
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.SetProperty(ref this.name, value);
            }
        }

        [Required]
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // An empty Value produces an error here, which the options list passes on to the
                // dialog's accept state.
                this.SetPropertyAndValidate(ref this.value, value);
            }
        }

        public void FromSource(KeyValuePair<StoreOptionMetadata, StoreOptionReadValue> source)
        {
            this.Key = source.Key.Key;
            this.Name = source.Key.Name;
            this.Value = source.Value.Value;
        }
    }
}
