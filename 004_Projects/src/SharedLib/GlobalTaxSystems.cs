namespace SharedLib
{
    /// <summary>
    /// How taxes are applied to the prices across the system.
    /// </summary>
    public enum GlobalTaxSystems
    {
        None,
        Invisible,
        AddToProduct,
    }
}
