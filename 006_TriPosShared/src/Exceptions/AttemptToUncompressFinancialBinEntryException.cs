using System;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// Thrown when attempting to uncompress a financial bin record.  This should never happen and
    /// is usually indicative of a bad Bin Financial file.
    /// </summary>
    [Serializable]
    public class AttemptToUncompressFinancialBinEntryException : TriPosException
    {
        /// <summary>
        /// The message is built with string.Format, so braces in the format must match args.
        /// </summary>
        public AttemptToUncompressFinancialBinEntryException(string format, params object[] args)
            : base(format, args)
        {
            
        }
    }
}
