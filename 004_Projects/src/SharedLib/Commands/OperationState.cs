namespace SharedLib.Commands
{
    /// <summary>
    /// State an operation reports back to its caller.
    /// </summary>
    public enum OperationState
    {
        /// <summary>
        /// The operation was accepted.
        /// </summary>
        Started,

        /// <summary>
        /// The operation sent an intermediate result.
        /// </summary>
        Updated,

        /// <summary>
        /// The operation finished with its results.
        /// </summary>
        Completed,

        /// <summary>
        /// The operation failed.
        /// </summary>
        Failed,

        /// <summary>
        /// The operation ended because its connection was lost.
        /// </summary>
        Aborted,
    }
}
