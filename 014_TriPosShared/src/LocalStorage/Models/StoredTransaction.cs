using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Extensions;
using TriPos.Shared.Common;

namespace TriPos.Shared.LocalStorage.Models
{
    /// <summary>
    /// Class StoredTransaction.
    /// </summary>
    /// <seealso cref="LocalInstanceStorageEntity" />
    public class StoredTransaction : LocalInstanceStorageEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StoredTransaction"/> class.
        /// </summary>
        public StoredTransaction()
        {
            // TransactionType starts empty and fails validation until it is set to a name in the
            // TransactionType enum.
            TransactionType = string.Empty;
            TotalAmount = decimal.Zero;
            // Uses UTC, the same as LastTouchedOnUtc.
            CreatedDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets or sets the type of the transaction.
        /// </summary>
        /// <value>The type of the transaction.</value>
        public string TransactionType { get; set; }

        /// <summary>
        /// Gets or sets the transaction identifier.
        /// </summary>
        /// <value>The transaction identifier.</value>
        public string TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the created date.
        /// </summary>
        /// <value>The created date.</value>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the total amount.
        /// </summary>
        /// <value>The total amount.</value>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        /// <value>The response.</value>
        public string Response { get; set; }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public override bool IsValidForSave()
        {
            // Every rule must pass; State and TransactionType must parse, ignoring case, to their
            // enums.
            return base.IsValidForSave() && IsStateValid() && IsTotalAmountValid() && IsTransactionTypeValid();
        }

        /// <summary>
        /// Determines whether [is state valid].
        /// </summary>
        /// <returns><c>true</c> if [is state valid]; otherwise, <c>false</c>.</returns>
        private bool IsStateValid()
        {
            // A State of null or a name outside the enum gives null, so validation fails.
            return State.ToEnumOrNull<StoredTransactionState>(true) != null;
        }

        /// <summary>
        /// Determines whether [is total amount valid].
        /// </summary>
        /// <returns><c>true</c> if [is total amount valid]; otherwise, <c>false</c>.</returns>
        private bool IsTotalAmountValid()
        {
            // Zero passes, so a zero-amount transaction can be saved; only negative amounts fail.
            return TotalAmount >= 0;
        }

        /// <summary>
        /// Determines whether [is transaction type valid].
        /// </summary>
        /// <returns><c>true</c> if [is transaction type valid]; otherwise, <c>false</c>.</returns>
        private bool IsTransactionTypeValid()
        {
            return TransactionType.ToEnumOrNull<TransactionType>(true) != null;
        }

        /// <summary>
        /// Gets the errors causing invalid save state.
        /// </summary>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        public override IEnumerable<string> GetErrorsCausingInvalidSaveState()
        {
            // Errors are added in the same order as the checks in IsValidForSave, after the base
            // errors.
            var messages = base.GetErrorsCausingInvalidSaveState().ToList();

            if (!IsStateValid())
            {
                messages.Add("State is not valid.");
            }

            if (!IsTotalAmountValid())
            {
                messages.Add("Total amount must be greater than or equal to 0.");
            }

            if (!IsTransactionTypeValid())
            {
                messages.Add("Transaction type is not valid.");
            }

            return messages;
        }
    }
}
