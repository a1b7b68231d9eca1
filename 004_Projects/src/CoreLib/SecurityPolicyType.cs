namespace CoreLib
{
    /// <summary>
    /// Windows policies a security profile applies to the host's user.
    /// </summary>
    public enum SecurityPolicyType
    {
        DisableTaskManager,
        DisableRegistryTools,
        DisableCommandPrompt,
        DisableControlPanel,
        DisableRun,
        HideDesktopIcons,
    }
}
