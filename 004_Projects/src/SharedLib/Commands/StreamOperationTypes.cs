namespace SharedLib.Commands
{
    /// <summary>
    /// Operations on a remote stream.
    /// </summary>
    public enum StreamOperationTypes
    {
        Flush,
        Seek,
        SetLength,
        GetLength,
        GetPointer,

        /// <summary>
        /// The name the client side uses for <see cref="GetPointer"/>.
        /// </summary>
        GetPosition = GetPointer,
    }
}
