namespace Manager.Properties
{
    /// <summary>
    /// Keys of the Manager's resource strings named by the module metadata.
    /// </summary>
    internal static class Resources
    {
        internal const string MODULE_HOSTS = nameof(MODULE_HOSTS);

        internal const string MODULE_HOSTS_DESCRIPTION = nameof(MODULE_HOSTS_DESCRIPTION);
    }
}
