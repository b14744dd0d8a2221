/*
 * Validation outcome: a valid flag plus a list of message strings.
 */
using System.Collections.Generic;

namespace Welsavo.TriPos.BinTable.Contracts.Models
{
    public class BinFileValidationResult
    {
        public BinFileValidationResult()
        {
            // Starts empty rather than null, so callers can add messages at once.
            Messages = new List<string>();
        }
        public bool IsFileValid { get; set; }
        public List<string> Messages { get; set; }
    }
}
