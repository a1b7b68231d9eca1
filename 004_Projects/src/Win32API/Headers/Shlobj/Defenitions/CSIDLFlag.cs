using System;

namespace Win32API.Headers.Shlobj.Defenitions
{
    /// <summary>
    /// Special folders as flags: the items shown on a client's virtual desktop.
    /// </summary>
    [Flags]
    public enum CSIDLFlag
    {
        None = 0,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_DRIVES)] Drives = 1,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_PERSONAL)] Personal = 2,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_INTERNET)] Internet = 4,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_NETWORK)] Network = 8,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_BITBUCKET)] RecycleBin = 16,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_CONTROLS)] Controls = 32,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_MYMUSIC)] Music = 64,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_MYVIDEO)] Video = 128,
        [CSIDLFlagCSIDLAttriute(CSIDL.CSIDL_MYPICTURES)] Pictures = 256,
    }

    /// <summary>
    /// Names the flag of a special folder.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CSIDLFlagAttriute : Attribute
    {
        public CSIDLFlagAttriute(CSIDLFlag value)
        {
            CSIDLEnumValue = value;
        }

        public CSIDLFlag CSIDLEnumValue { get; }
    }

    /// <summary>
    /// Names the special folder of a flag.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CSIDLFlagCSIDLAttriute : Attribute
    {
        public CSIDLFlagCSIDLAttriute(CSIDL value)
        {
            CSIDLValue = value;
        }

        public CSIDL CSIDLValue { get; }
    }
}
