namespace CoreLib.Threading
{
    /// <summary>
    /// Tells a long running operation whether it has been aborted.
    /// </summary>
    public interface IAbortHandle
    {
        /// <summary>
        /// Gets whether the operation has been aborted.
        /// </summary>
        bool IsAborted { get; }
    }
}
