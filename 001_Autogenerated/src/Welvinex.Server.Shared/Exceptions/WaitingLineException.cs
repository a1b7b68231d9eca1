using System;
using System.Runtime.Serialization;

namespace Welvinex.Server.Exceptions
{
    /// <summary>
    /// Raised when the server refuses a waiting line operation.
    /// </summary>
    [Serializable]
    public class WaitingLineException : ErrorCodeException<WaitingLineExceptionErrorCode>
    {
        #region Constructors

        public WaitingLineException(WaitingLineExceptionErrorCode errorCode) : base("WAITING_LINE", errorCode)
        {
        }

        protected WaitingLineException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }

    /// <summary>
    /// Reasons the server refuses a waiting line operation.
    /// </summary>
    public enum WaitingLineExceptionErrorCode
    {
        [Localized("WAITING_LINE_ERROR_NOT_ACTIVE")]
        NotActive,
        [Localized("WAITING_LINE_ERROR_ALREADY_IN_WAITING_LINE")]
        AlreadyInWaitingLine,
        [Localized("WAITING_LINE_ERROR_NOT_IN_WAITING_LINE")]
        NotInWaitingLine,
        [Localized("WAITING_LINE_ERROR_ALREADY_LOGGED_IN")]
        AlreadyLoggedIn,
        [Localized("WAITING_LINE_ERROR_DISALLOWED_HOST_GROUP")]
        DisallowedHostGroup,
        AgeRestricted,
    }
}
