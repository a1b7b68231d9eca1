namespace Manager.ViewModels
{
    /// <summary>
    /// Who a login slot is for: a guest or a registered user.
    /// </summary>
    public enum SlotMode
    {
        Guest,
        User,
    }
}
