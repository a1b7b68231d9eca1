namespace SharedLib.Configuration
{
    /// <summary>
    /// Application module (client, service or manager) information.
    /// </summary>
    public interface IApplicationModule
    {
    }
}
