namespace SharedLib
{
    /// <summary>
    /// State of a reservation.
    /// </summary>
    public enum ReservationStatus
    {
        Active,
        Completed,
    }
}
