using System;
using System.Collections.Generic;

namespace Microsoft.Extensions.Options
{
    /// <summary>
    /// An option a provider plugin keeps in the server's option store: its key, its name and the values it may take.
    /// </summary>
    [Serializable]
    public class StoreOptionMetadata
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public IEnumerable<StoreOptionAllowedValue> AllowedValues { get; set; } = new List<StoreOptionAllowedValue>();
    }

    /// <summary>
    /// A value a store option may take.
    /// </summary>
    [Serializable]
    public class StoreOptionAllowedValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The stored value of an option.
    /// </summary>
    [Serializable]
    public class StoreOptionReadValue
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// The options of one options type read from the store.
    /// </summary>
    [Serializable]
    public class StoreOptionsReadPack
    {
        public IDictionary<StoreOptionMetadata, StoreOptionReadValue> ValueStore { get; set; } = new Dictionary<StoreOptionMetadata, StoreOptionReadValue>();
    }

    /// <summary>
    /// Option values of one options type to write to the store.
    /// </summary>
    [Serializable]
    public class StoreOptionsWritePack
    {
        public StoreOptionsWritePack(string optionsType, IDictionary<string, string> values)
        {
            OptionsType = optionsType;
            Values = values;
        }

        public string OptionsType { get; }

        public IDictionary<string, string> Values { get; }
    }
}
