using System;
using System.Runtime.Serialization;

namespace Welvinex.Server.Exceptions
{
    /// <summary>
    /// Raised when the server refuses a shift operation.
    /// </summary>
    [Serializable]
    public class ShiftException : ErrorCodeException<ShiftExceptionErrorCode>
    {
        #region Constructors

        public ShiftException(ShiftExceptionErrorCode errorCode) : base("SHIFT", errorCode)
        {
        }

        protected ShiftException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }

    /// <summary>
    /// Reasons the server refuses a shift operation.
    /// </summary>
    public enum ShiftExceptionErrorCode
    {
        [Localized("SHIFT_ERROR_ALREADY_ACTIVE")]
        AlreadyActive,
        [Localized("SHIFT_ERROR_ALREADY_ENDED")]
        AlreadyEnded,
        [Localized("SHIFT_ERROR_ANOTHER_ACTIVE")]
        AnotherShift,
        [Localized("SHIFT_ERROR_DELETED_REGISTER")]
        DeletedRegister,
        [Localized("SHIFT_ERROR_INVALID_ID")]
        InvalidShiftId,
        [Localized("SHIFT_ERROR_NO_ACTIVE_SHIFT")]
        NoActiveShift,
        [Localized("SHIFT_ERROR_NO_OPERATOR")]
        NoOperator,
        [Localized("SHIFT_ERROR_NO_REGISTER")]
        NoRegister,
        NoStock,
        [Localized("SHIFT_ERROR_DISABLED")]
        ShiftDisabled,
        [Localized("SHIFT_ERROR_ENDING")]
        ShiftEnding,
        ShiftNotEnding,
        AlreadyUnlocked,
        SomeItemsInActiveOrder,
    }
}
