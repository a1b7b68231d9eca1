namespace Manager.ViewModels
{
    /// <summary>
    /// Event the Manager can play a sound for.
    /// </summary>
    public enum NotificationType
    {
        NewOrder,
        GuestLogoff,
        MemberLogoff,
        ClientDisconnect,
        NewAssistanceRequest,
    }
}
