namespace ServerService
{
    /// <summary>
    /// Host operations of the server.
    /// </summary>
    public interface IHostServiceAsync
    {
    }

    /// <summary>
    /// User operations of the server.
    /// </summary>
    public interface IUserServiceAsync
    {
    }

    /// <summary>
    /// Configuration operations of the server.
    /// </summary>
    public interface IConfigurableServiceAsync
    {
    }

    /// <summary>
    /// Reservation operations of the server.
    /// </summary>
    public interface IReservationService
    {
    }
}
