namespace TriPos.Shared.Common
{
    /// <summary>
    /// Stored-credential submission kind, read together with RecurringPaymentType. NotUsed is 0,
    /// the default, so a transaction stores nothing unless a value is set. All types after Initial
    /// depend on a network transaction ID saved from an earlier Initial transaction, so that
    /// transaction must finish first. Values follow declaration order, so new entries go at the end
    /// to keep existing numbers stable.
    /// </summary>
    public enum SubmissionType
    {
        NotUsed,             // Transaction is not needed to store credentials after the transaction is complete. 

        // Initial Transaction - Storing Card Information for future use.
        //     Required in the first transaction(s) the merchant uses to store Stored Credential data (network transaction ID) 
        //     as the basis for future Merchant/Activity Code Related transactions (Cloud Token/One-Click Checkout tokenized transaction).
        //     Token Service Provider Token/Long Term Token/Vault token, Cloud Token/One-Click Checkout tokenized transaction 
        //     or Non-Tokenized transaction.
        Initial,            

        // A subsequent (stored) transaction. Uses the previously stored Stored Credentials data 
        // (network transaction ID) to indicate linkage back to the initial transaction.
        Subsequent,               

        // Transaction is a subsequent transaction that resubmits an "Original" transaction with a separate TRAN_UID
        Resubmission,

        // Indicates a re-authorization of a card-on-file debt. The only reference to the original transaction is 
        // the Card-on-File token. Uses the previously stored Stored Credentials data (network transaction ID) 
        // to indicate linkage back to the initial transaction.
        ReAuthorization,                      

        // Indicates charges made subsequent to services rendered as agreed by the cardholder. 
        // The cardholder on the transaction initiated the original transaction but not the Delayed Charge. For example, 
        // the Delayed Charges could include promised incidentals charges for lodging or carental agreements. 
        // Uses the previously stored Stored Credentials data (network transaction ID) to indicate linkage back to the initial transaction.
        DelayedCharges,

        // Transaction is a not-show payment for lodging or vehicle rental reservations. Only apply to MAC Card Not Present transactions. 
        // Must use the Stored Credentials data (network transaction ID) to indicate the linkage back to the original transaction.
        NoShow
    }
}
