using System;
using System.Runtime.Serialization;

namespace Welvinex.Server.Exceptions
{
    /// <summary>
    /// Raised when the server refuses a deposit operation.
    /// </summary>
    [Serializable]
    public class DepositException : Exception
    {
        #region Constructors

        public DepositException(string message) : base(message)
        {
        }

        protected DepositException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
