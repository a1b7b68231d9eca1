namespace SharedLib.Commands
{
    /// <summary>
    /// Operations the service sends to a manager.
    /// </summary>
    public enum ServiceToManagerOpType
    {
        EventBatch,
        ClientEvent,
        ClientProperties,
        UserProfileChange,
        UserStateChange,
        UserBalanceChanged,
        UserSessionChanged,
        LicenseReservationChange,
        LogChange,
        EntityCollectionChange,
    }
}
