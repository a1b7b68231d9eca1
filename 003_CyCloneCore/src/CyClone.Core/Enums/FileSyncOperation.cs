namespace CyClone
{
    /// <summary>
    /// Step of a file synchronization that failed.
    /// </summary>
    public enum FileSyncOperation
    {
        OpenSourceStream,
        SourceOpen = OpenSourceStream,
        OpenDestinationStream,
        DestinationOpen = OpenDestinationStream,
        SetLength,
        Resize = SetLength,
        Synchronization,
        Synchronize = Synchronization,
        CloseSourceStrem,
        CloseSource = CloseSourceStrem,
        CloseDestinationStream,
        CloseDestination = CloseDestinationStream,
        SetAttributes,
        DeleteOnError,
        DeleteDestination = DeleteOnError,
        DestinationAttributesClear,
    }
}
