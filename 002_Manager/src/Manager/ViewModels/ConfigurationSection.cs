namespace Manager.ViewModels
{
    /// <summary>
    /// The sections of the configuration, each with its own view.
    /// </summary>
    public enum ConfigurationSection
    {
        /// <summary>Server, network, web portal, mail, backup, subscription, financial and client settings.</summary>
        General,
        /// <summary>Business settings and the user agreements.</summary>
        ManagerConfiguration,
        OperationPolicy = ManagerConfiguration,
        SMSProviders,
        Hosts,
        HostGroups,
        Layouts,
        HdmiDevices,
        WaitingLines,
        UserGroups,
        Operators,
        SecurityProfiles,
        AppGroups,
        Mappings,
        Tasks,
        Variables,
        HostPluginLibraries,
        AssetTypes,
        Asisstance,
        MonetaryUnits,
        Taxes,
        BillingProfiles,
        Products,
        ProductGroups,
        ProductAttribute,
        PresetTimeSale,
        TimePriority,
        PaymentMethods,
        Registers,
    }
}
