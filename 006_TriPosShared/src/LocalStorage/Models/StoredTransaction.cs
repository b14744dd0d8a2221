using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Extensions;
using TriPos.Shared.Common;

namespace TriPos.Shared.LocalStorage.Models
{
    public class StoredTransaction : LocalInstanceStorageEntity
    {
        public StoredTransaction()
        {
            TransactionType = string.Empty;
            TotalAmount = decimal.Zero;
            CreatedDate = DateTime.UtcNow;
        }

        public String TransactionType { get; set; }
        public String TransactionId { get; set; }

        /// <summary>
        /// March 25 2014 had to promote CreatedDate from Instance (raw) to promoted property
        /// to be able to create a local file merge that would be fast enough to pass the merge test (2-3sec)
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// March 25 2014 had to promote TotalAmount from Instance (raw) to promoted property
        /// to be able to create a local file merge that would be fast enough to pass the merge test (2-3sec)
        /// </summary>
        public decimal TotalAmount { get; set; }

        public String State { get; set; }

        public String OriginalRequestId { get; set; }


        public String Response { get; set; }

        
        public override Boolean IsValidForSave()
        {
            return base.IsValidForSave() && 
                   IsStateValid() &&
                   IsTotalAmountValid() &&
                   IsTransactionTypeValid();
        }

        private bool IsStateValid()
        {
            // State must name a StoredTransactionState member, in any case; null or unknown text
            // fails.
            return State.ToEnumOrNull<StoredTransactionState>(ignoreCase: true).HasValue;
        }

        private bool IsTotalAmountValid()
        {
            // Zero is allowed, so a $0.00 transaction can be saved.
            return TotalAmount >= decimal.Zero;
        }

        private bool IsTransactionTypeValid()
        {
            // TransactionType must name a TransactionType member, ignoring case; the default empty
            // string fails.
            return TransactionType.ToEnumOrNull<TransactionType>(ignoreCase: true).HasValue;
        }
        /// <summary>
        /// Lists the messages in the same order as the checks in IsValidForSave.
        /// </summary>
        public override IEnumerable<string> GetErrorsCausingInvalidSaveState()
        {
            var errorMessages = base.GetErrorsCausingInvalidSaveState().ToList();
            if (!IsStateValid()) errorMessages.Add("State is not valid.");
            if (!IsTotalAmountValid()) errorMessages.Add("Total amount must be greater than or equal to 0.");
            if (!IsTransactionTypeValid()) errorMessages.Add("Transaction type is not valid.");

            return errorMessages;
        }
    }

   }
