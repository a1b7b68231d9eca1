namespace SharedLib.Commands
{
    /// <summary>
    /// Steps of a multicast file transfer.
    /// </summary>
    public enum MulticastOperations
    {
        Open,
        Read,
        DataReceived,

        /// <summary>
        /// The name the sending side uses for <see cref="Open"/>.
        /// </summary>
        Select = Open,

        /// <summary>
        /// The name the sending side uses for <see cref="Read"/>.
        /// </summary>
        Write = Read,
    }
}
