namespace Manager.Services
{
    /// <summary>
    /// Collects the Manager's log messages.
    /// </summary>
    public interface IManagerLogService
    {
    }
}
