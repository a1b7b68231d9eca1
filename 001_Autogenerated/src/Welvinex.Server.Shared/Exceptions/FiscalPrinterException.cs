using System;
using System.Runtime.Serialization;

namespace Welvinex.Server.Exceptions
{
    /// <summary>
    /// Raised when the server's fiscal printer fails a receipt or refuses an operation.
    /// </summary>
    [Serializable]
    public class FiscalPrinterException : Exception
    {
        #region Constructors

        public FiscalPrinterException(string message) : base(message)
        {
        }

        protected FiscalPrinterException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
