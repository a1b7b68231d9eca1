namespace CyClone.Core
{
    /// <summary>
    /// A file synchronization context.
    /// </summary>
    public interface IcySync
    {
    }
}
