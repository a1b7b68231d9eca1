namespace Win32API.Headers.Winbase
{
    /// <summary>
    /// Constants of the file management functions of winbase.h.
    /// </summary>
    public static class Defenitions
    {
        /// <summary>
        /// File system control codes of DeviceIoControl.
        /// </summary>
        public enum FSC : uint
        {
            FSCTL_SET_SPARSE = 0x000900C4,
        }

        /// <summary>
        /// Flags of MoveFileEx.
        /// </summary>
        [System.Flags]
        public enum MOVE_FILE_FLAGS : uint
        {
            MOVEFILE_REPLACE_EXISTING = 0x1,
            MOVEFILE_COPY_ALLOWED = 0x2,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x4,
            MOVEFILE_WRITE_THROUGH = 0x8,
        }
    }
}
