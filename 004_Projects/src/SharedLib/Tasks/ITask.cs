namespace SharedLib.Tasks
{
    /// <summary>
    /// Task kept in the shared settings.
    /// </summary>
    public interface ITask
    {
    }
}
