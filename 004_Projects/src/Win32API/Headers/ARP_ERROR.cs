namespace Win32API.Headers
{
    /// <summary>
    /// Results of <see cref="Win32API.Modules.IphlpApi.SendARP"/>.
    /// </summary>
    public enum ARP_ERROR : uint
    {
        NO_ERROR = 0,
        ERROR_GEN_FAILURE = 31,
        ERROR_NOT_SUPPORTED = 50,
        ERROR_BAD_NET_NAME = 67,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_BUFFER_OVERFLOW = 111,
        ERROR_NOT_FOUND = 1168,
        ERROR_INVALID_USER_BUFFER = 1784,
    }
}
