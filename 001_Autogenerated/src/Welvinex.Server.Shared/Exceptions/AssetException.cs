using System;
using System.Runtime.Serialization;

namespace Welvinex.Server.Exceptions
{
    /// <summary>
    /// Raised when the server refuses an asset check in or check out.
    /// </summary>
    [Serializable]
    public class AssetException : ErrorCodeException<AssetExceptionErrorCode>
    {
        #region Constructors

        public AssetException(AssetExceptionErrorCode errorCode) : base("ASSET", errorCode)
        {
        }

        protected AssetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }

    /// <summary>
    /// Reasons the server refuses an asset operation.
    /// </summary>
    public enum AssetExceptionErrorCode
    {
        [Localized("ASSET_ERROR_ALREADY_CHECKED_IN")]
        AlreadyCheckedIn,
        [Localized("ASSET_ERROR_NOT_CHECKED_IN")]
        NotCheckedIn,
        [Localized("ASSET_ERROR_DISABLED")]
        Disabled,
    }
}
