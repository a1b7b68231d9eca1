namespace SharedLib.Commands
{
    /// <summary>
    /// Steps of a remote file system enumeration.
    /// </summary>
    public enum ContextEnumerationTypes
    {
        First,
        Next,
        Release,

        /// <summary>
        /// The name the client side uses for <see cref="First"/>.
        /// </summary>
        FindFirst = First,

        /// <summary>
        /// The name the client side uses for <see cref="Next"/>.
        /// </summary>
        FindNext = Next,

        /// <summary>
        /// The name the client side uses for <see cref="Release"/>.
        /// </summary>
        ContextClose = Release,
    }
}
