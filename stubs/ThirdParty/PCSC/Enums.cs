// Stand-in for the enumerations of PCSC (pcsc-sharp): scopes, share modes, protocols, reader states, dispositions and
// the error codes of the PC/SC service.
using System;

namespace PCSC
{
    public enum SCardScope
    {
        User = 0,
        Terminal = 1,
        System = 2
    }

    public enum SCardShareMode
    {
        Exclusive = 1,
        Shared = 2,
        Direct = 3
    }

    [Flags]
    public enum SCardProtocol
    {
        Unset = 0,
        T0 = 1,
        T1 = 2,
        Any = T0 | T1
    }

    [Flags]
    public enum SCRState
    {
        Unaware = 0x0000,
        Changed = 0x0002,
        Empty = 0x0010,
        Present = 0x0020
    }

    public enum SCardReaderDisposition
    {
        Leave = 0,
        Reset = 1,
        Unpower = 2,
        Eject = 3
    }

    public enum SCardError
    {
        Success = 0,
        Cancelled = unchecked((int)0x80100002),
        InvalidHandle = unchecked((int)0x80100003),
        Timeout = unchecked((int)0x8010000A),
        NoSmartcard = unchecked((int)0x8010000C),
        UnknownReader = unchecked((int)0x80100009),
        NotTransacted = unchecked((int)0x80100016)
    }

    public class PCSCException : Exception
    {
        public PCSCException(SCardError error) : base(error.ToString())
        {
            SCardError = error;
        }

        public SCardError SCardError { get; }
    }

    public class NoServiceException : PCSCException
    {
        public NoServiceException() : base(unchecked((SCardError)0x8010001D))
        {
        }
    }
}
