namespace Manager.Modules
{
    /// <summary>
    /// The action an order dialog was closed with.
    /// </summary>
    public enum DialogCloseResult
    {
        Cancel,
        Accept,
        Pay,
        Void,
        Complete,
        Update,
    }
}
