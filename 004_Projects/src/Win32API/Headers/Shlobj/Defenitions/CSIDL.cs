namespace Win32API.Headers.Shlobj.Defenitions
{
    /// <summary>
    /// Special folder identifiers of shlobj.h.
    /// </summary>
    public enum CSIDL
    {
        [CSIDLFlagAttriute(CSIDLFlag.Internet)] CSIDL_INTERNET = 0x0001,
        [CSIDLFlagAttriute(CSIDLFlag.Controls)] CSIDL_CONTROLS = 0x0003,
        [CSIDLFlagAttriute(CSIDLFlag.Personal)] CSIDL_PERSONAL = 0x0005,
        [CSIDLFlagAttriute(CSIDLFlag.RecycleBin)] CSIDL_BITBUCKET = 0x000a,
        [CSIDLFlagAttriute(CSIDLFlag.Music)] CSIDL_MYMUSIC = 0x000d,
        [CSIDLFlagAttriute(CSIDLFlag.Video)] CSIDL_MYVIDEO = 0x000e,
        [CSIDLFlagAttriute(CSIDLFlag.Drives)] CSIDL_DRIVES = 0x0011,
        [CSIDLFlagAttriute(CSIDLFlag.Network)] CSIDL_NETWORK = 0x0012,
        [CSIDLFlagAttriute(CSIDLFlag.Pictures)] CSIDL_MYPICTURES = 0x0027,
    }
}
