namespace Win32API.Headers.Winbase
{
    /// <summary>
    /// Information levels of GetFileAttributesEx.
    /// </summary>
    public enum GET_FILEEX_INFO_LEVELS
    {
        GetFileExInfoStandard = 0,
        GetFileExMaxInfoLevel = 1,
    }
}
