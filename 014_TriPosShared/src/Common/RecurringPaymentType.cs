namespace TriPos.Shared.Common
{
    /// <summary>
    /// Values come from declaration order, so NotUsed is 0 and is the default. CardHolderInitiated
    /// and CredentialsOnFile both mark initial stored-credential transactions, but differ in who
    /// starts them. Insert new members only at the end, because any stored integer value would move
    /// if entries were reordered. What each processor does with the stored credentials depends on
    /// how this value is combined with SubmissionType, as the notes on each member describe.
    /// </summary>
    public enum RecurringPaymentType
    {
        NotUsed,            // Transaction is not a recurring or installment payment. (Default)

        Recurring,          // Transaction is a payment for a recurring billing. (ex: membership fee to a gym)

        Installment,        // Transaction is a partial payment for a single purchase being spread over multiple payments.

        CardHolderInitiated,// Used for Stored Credentials to indicate a "Initial" transactions where the card holder initiates the transaction. 
        // Supported by Gallaria and Paymentech. If the required/supported combinations of Stored credential CardHolderInitiaited,
        // SubmissionType and UnscheduledCredentialUsed are used Gallaria will automatically use the,
        // Stored Credentials (network transaction id) when processing a Card present transaction.
        // Paymentech requirements differ slightly, the application may need to save the optional
        // SchedulerCreditReference returned in the response.

        CredentialsOnFile   // Used for Stored Credentials to indicate a "Initial" transaction is stored and will be used for later transactions
        // Supported by Gallaria and Paymentech.  If the required/supported combinations of Stored credential VaultDetokenize,
        // SubmissionType and UnscheduledCredentialUsed are used Gallaria will automatically use the,
        // Stored Credentials (network transaction id) when processing a Card present transaction.
        // Paymentech requirements differ slightly, the application may need to save the optional
        // SchedulerCreditReference returned in the response.
        // Note: For Paymentech if DelayedCharge is used the MIT Network transaction will be set 
        // to use the optional SchedulerCreditReference
    }
}
