namespace SharedLib.Services
{
    /// <summary>
    /// Service that shows messages to the user.
    /// </summary>
    public interface IMessageService
    {
    }
}
