namespace SharedLib.Commands
{
    /// <summary>
    /// Remote file and file system operations.
    /// </summary>
    public enum FileOperations
    {
        OpenFile,
        CloseFile,
        ReadFile,
        WriteFile,
        StreamOperation,
        HashStream,
        ContextEnumeration,
        SetFileTime,
        SetFileAttributes,
        DeleteFile,
        MoveFile,
        FileExists,
        GetFileAttributesEx,
        RetrieveDrives,
        GetDriveInfo,
        Opened,
        Structure,
        CreateStructure,
        DestinationAdd,
        CreateDirectory,
        DeleteDirectory,
    }
}
