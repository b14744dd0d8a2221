/*
 * Flattened result of processing a transaction: approval, amounts, card and EMV details,
 * signature, token, fleet and currency-conversion fields. Apart from constructor defaults, the
 * only logic is a string-keyed table of boolean BIN attributes. Set writes the table and Get reads
 * values back as text. The constructor gives a non-null Processor and DebitAccountType None.
 */
using System;
using System.Collections.Generic;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class TransactionProcessResponse : ProcessResponse
    {
        /// <summary>
        /// A public field initialised inline, so Set and Get find a table unless a caller replaces
        /// it with null. Keys use the default case-sensitive comparer, so "Fsa" and "fsa" are
        /// separate entries. A null key throws ArgumentNullException.
        /// </summary>
        public Dictionary<string, bool> BinAttributes = new Dictionary<string, bool>();
        public TransactionProcessResponse()
        {
            // Starts as an empty ProcessorDto so callers can fill its members without a null
            // check.
            Processor = new ProcessorDto();
            DebitAccountType = DebitAccountType.None;
        }

        public string AccountNumber { get; set; }
        public string ApprovalNumber { get; set; }
        public decimal ApprovedAmount { get; set; }
        public decimal? BalanceAmount { get; set; }
        public string BalanceCurrencyCode { get; set; }
        public string BinValue { get; set; }
        public string CardHolderName { get; set; }
        public string CardLogo { get; set; }
        public decimal CashbackAmount { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public decimal CreditSaleSignatureThresholdAmount { get; set; }
        public CurrencyCodeDto CurrencyCode { get; set; }
        public CountryCode CountryCode { get; set; }
        public LanguageCode Language { get; set; }
        public DebitAccountType DebitAccountType { get; set; }
        public decimal CreditSurchargeAmount { get; set; }
        public EmvDto Emv { get; set; }
        public TransactionDataEntryModeDto EntryMode { get; set; }
        public string ExpirationYear { get; set; }
        public string ExpirationMonth { get; set; }
        public bool IsApproved { get; set; }
        public string NetworkLabel { get; set; }
        public string PaymentAccountId { get; set; }
        public string PaymentAccountReferenceNumber { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool PinVerified { get; set; }
        public ProcessorResponseCodeDto ProcessorResponseCode { get; set; }
        public string ProcessorResponseCodeDescription { get; set; }
        public ProcessorDto Processor { get; set; }
        public SignatureData SignatureData { get; set; }
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        public TransactionFlowStatus StatusCode { get; set; }
        public decimal SubTotalAmount { get; set; }
        public decimal TipAmount { get; set; }
		public decimal TotalAmount { get; set; }
        public string TransactionDateTime { get; set; }
        public string TransactionId { get; set; }
        public string NetworkTransactionID { get; set; }
        public string PaymentBrand { get; set; }
        public FsaCardUsed FsaCard { get; set; }
        public EbtTypeSelection? EBTType { get; set; }
        public NonFinancialCardDto NonFinancialCard { get; set; }
        public bool NonFinancialExpected { get; set; }
        public string TokenId { get; set; }
        public string TokenProvider { get; set; }
        public string GiftPointsBalance { get; set; }
        public string GiftRewardLevel { get; set; }
        public string PurchaseDeviceSequenceNumber { get; set; }
        public string VehicleId { get; set; }
        public string Odometer { get; set; }
        public string ForeignTransactionAmount { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public string ConversionRate { get; set; }
        public string DCCRequested { get; set; }
        /// <summary>
        /// Adds the key or overwrites it, so a repeated key keeps the last value. The value is
        /// parsed by Convert.ToBoolean. "true" or " False " parse (case and surrounding whitespace
        /// are ignored), and null gives false. Text such as "1" or "yes" throws FormatException.
        /// </summary>
        public void Set(string key, string value)
        {
            if (BinAttributes.ContainsKey(key))
            {
                BinAttributes[key] = Convert.ToBoolean(value); ;
            }
            else
            {
                BinAttributes.Add(key, Convert.ToBoolean(value));
            }
        }
        /// <summary>
        /// Returns "True" or "False", as bool.ToString capitalises them, or null for a missing key.
        /// For example, Set("x", "true") then Get("x") gives "True".
        /// </summary>
        public string Get(string key)
        {
            string retVal = null;
            if (BinAttributes.ContainsKey(key))
            {
                retVal = BinAttributes[key].ToString();
            }
            return retVal;
        }
    }
}
