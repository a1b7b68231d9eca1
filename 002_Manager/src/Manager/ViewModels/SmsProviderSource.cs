using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;

namespace Manager.ViewModels
{
    public partial class SmsProviderViewModel
    {
        /// <summary>
        /// Sets the values of the provider's options from the stored values, by key.
        /// </summary>
        public void FromSource(Dictionary<string, string> source)
        {
            foreach (var item in Items)
            {
                if (source.TryGetValue(item.Key, out var value))
                    item.Value = value;
            }
        }
    }

    public partial class SmsProviderOptionViewModel
    {
        /// <summary>
        /// Makes the stored form of the option: its metadata and its value.
        /// </summary>
        public KeyValuePair<StoreOptionMetadata, StoreOptionReadValue> ToSource()
        {
            var metadata = new StoreOptionMetadata
            {
                Key = Key,
                Name = Name,
                AllowedValues = (AllowedValues ?? new List<ProviderDropDownOption>()).Select(a => new StoreOptionAllowedValue { Name = a.Name, Value = a.Value }).ToList(),
            };
            return new KeyValuePair<StoreOptionMetadata, StoreOptionReadValue>(metadata, new StoreOptionReadValue { Value = Value });
        }
    }
}
