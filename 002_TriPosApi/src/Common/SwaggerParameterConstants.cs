/*
 * Central table of field limits and a few default values. All are strings, so they can be passed
 * wherever a compile-time constant is required, such as attribute arguments. Most entries are
 * maximum lengths named after their field; entries ending in DefaultValue hold defaults instead.
 * Because the values are text, parse them before comparing: as strings "10" sorts before "9", so a
 * plain string comparison would rank a limit of 10 below a limit of 9.
 */
namespace TriPos.Api.Common
{
    public static class SwaggerParameterConstants
    {
        public const string EnumFieldMaxLength = "32";
        /// <summary>
        /// Five characters is the length of the literal false, the longer of the two boolean words.
        /// </summary>
        public const string BoolFieldMaxLength = "5";
        public const string TerminalIdMaxLength = "40";
        public const string BalanceAmountMaxLength = "13";
        public const string ApprovedAmountMaxLength = "10";
        /// <summary>
        /// AccountNumberMaxLength and CardNumberMaskedMaxLength are both 19, so a masked number may
        /// be as long as the raw number but no longer; TransactionIdMaxLength also uses 19.
        /// </summary>
        public const string AccountNumberMaxLength = "19";
        public const string SignatureFormMaxLength = "16";
        public const string RebootTimeMaxLength = "5";
        public const string Track3DataMaxLength = "128";
        public const string Track2DataMaxLength = "40";
        public const string Track1DataMaxLength = "79";
        public const string EncryptedTrack2DataMaxLength = "200";
        public const string EncryptedEmvDataMaxLength = "256";
        public const string CardNumberMaskedMaxLength = "19";
        public const string DurbinBinRegulationMaxLength = "40";
        public const string TipSelectionsMaxLength = "64";
        public const string CashBackIncrementMaxLength = "10";
        public const string CashbackSelectionsMaxLength = "64";
        public const string StatusCodeMaxLength = "40";
        public const string ModelMaxLength = "15";
        public const string EBTTypeMaxLength = "16";
        public const string PaymentTypeMaxLength = "16";
        public const string DistanceUnitMaxLength = "16";
        public const string ActionMaxLength = "16";
        public const string ConvenienceFeeAmountMaxLength = "10";
        public const string CreditSurchargeAmountMaxLength = "10";
        /// <summary>
        /// RequestIdToForwardMaxLength is 36, while TpRequestIdMaxLength,
        /// RequestIdToDeleteMaxLength and GuidFieldMaxLength are 32. Each is a separate constant,
        /// so changing one leaves the others as they are.
        /// </summary>
        public const string RequestIdToForwardMaxLength = "36";
        public const string ProcessorResponseMessageMaxLength = "16";
        public const string ProcessorReferenceNumberMaxLength = "50";
        public const string OptionsMaxLength = "32";
        public const string IpAddressMaxLength = "45";
        public const string ParityMaxLength = "16";
        public const string ComPortMaxLength = "6";
        public const string AvsResponseCodeMaxLength = "2";
        public const string FormatTypeMaxLength = "40";
        public const string TipTypeMaxLength = "10";
        public const string OtherOptionMaxLength = "32";
        public const string TokenIdMaxLength = "100";
        public const string TokenProviderMaxLength = "32";
        public const string VaultIdMaxLength = "10";
        public const string CardLogoMaxLength = "20";
        public const string ExpirationMonthMaxLength = "2";
        /// <summary>
        /// Same two-character limit as ExpirationMonthMaxLength above.
        /// </summary>
        public const string ExpirationYeaMaxLengthr = "2";
        public const string TipAmountMaxLength = "12";
        public const string TransactionAmountMaxLength = "10";
        public const string ClerkNumberMaxLength = "10";
        public const string ShiftIdMaxLength = "10";
        public const string TicketNumberMaxLength = "50";
        public const string SubTotalAmountMaxLength = "10";
        /// <summary>
        /// TotalAmountMaxLength is 12, two more than TransactionAmountMaxLength and
        /// SubTotalAmountMaxLength at 10. TotalMaxLength further down repeats the 12, while
        /// SubtotalMaxLength there is 16, so the two pairs of subtotal and total limits differ.
        /// </summary>
        public const string TotalAmountMaxLength = "12";
        public const string ReferenceNumberMaxLength = "50";
        public const string StoreModeMaxLength = "32";
        public const string UnprocessedTotalAmountLimitMaxLength = "10";
        public const string EchoMaxLength = "256";
        public const string BinFileNameMaxLength = "100";
        public const string TestModeMaxLength = "5";
        /// <summary>
        /// 4096 is the largest limit in this table. It is shared with several free-text fields,
        /// such as SerialMaxLength, DataMaxLength, RequestMaxLength, ResponseMaxLength and
        /// CustomTemplateMaxLength.
        /// </summary>
        public const string CorsAllowedOriginsMaxLength = "4096";
        public const string AutoReversalRetryLimitMaxLength = "2";
        public const string PaymentAccountIdMaxLength = "50";
        public const string PaymentAccountReferenceNumberMaxLength = "50";
        /// <summary>
        /// Six matches the six-digit wording in ApiParameterDescriptions.BinValue; change both
        /// together.
        /// </summary>
        public const string BinValueMaxLength = "6";
        public const string CardHolderNameMaxLength = "80";
        /// <summary>
        /// Five digits covers the largest TCP port number, 65535.
        /// ClientPinPadListeningPortMaxLength below uses the same limit.
        /// </summary>
        public const string ListeningPortMaxLength = "5";
        public const string ClientPinPadListeningPortMaxLength = "5";
        public const string CreditAvsEntryConditionMaxLength = "16";
        /// <summary>
        /// CurrencyCodeMaxLength is 4 while ForeignCurrencyCodeMaxLength is 3. The default text Usd
        /// is three characters, so it fits both.
        /// </summary>
        public const string CurrencyCodeMaxLength = "4";
        public const string MaximumCashbackAmountMaxLength = "10";
        public const string DecimalTipSelectionsMaxLength = "16";
        public const string CreditSaleSignatureThresholdAmount = "16";
        public const string SignatureFormatMaxLength = "32";
        public const string EmvFallbackAllowedMaxLength = "32";
        public const string SalesTaxAmountMaxLength = "10";
        public const string TransactionIdMaxLength = "19";
        public const string RequestedCashbackAmountMaxLength = "12";
        public const string FoodStampAmountMaxLength = "12";
        public const string UserInputTimeoutMaxLength = "10";
        /// <summary>
        /// The default 60000 is five characters, within UserInputTimeoutMaxLength of 10. The card
        /// read timeout pair below uses the same two numbers.
        /// </summary>
        public const string UserInputTimeoutDefaultValue = "60000";
        public const string CardReadTimeoutMaxLength = "10";
        public const string CardReadTimeoutDefaultValue = "60000";
        public const string CashbackAmountMaxLength = "10";
        public const string LineItemMaxLength = "256";
        public const string SubtotalMaxLength = "16";
        public const string TaxMaxLength = "16";
        public const string TotalMaxLength = "12";
        public const string HeaderMaxLength = "256";
        public const string SubHeaderMaxLength = "1000";
        public const string TextMaxLength = "1000";
        public const string MultiLineTextMaxLength = "1000";
        public const string SelectionIndexMaxLength = "10";
        /// <summary>
        /// A single-character limit, while StopBitsMaxLength and HandshakeMaxLength beside it allow
        /// 32 and BaudRateMaxLength allows 10.
        /// </summary>
        public const string DataBitsMaxLength = "1";
        public const string StopBitsMaxLength = "32";
        public const string HandshakeMaxLength = "32";
        public const string BaudRateMaxLength = "10";
        public const string SerialMaxLength = "4096";
        public const string DataMaxLength = "4096";
        public const string IdMaxLength = "32";
        public const string PasswordMaxLength = "32";
        public const string TpRequestIdMaxLength = "32";
        public const string TransactionTypeMaxLength = "32";
        public const string CreatedDateMaxLength = "27";
        /// <summary>
        /// StateMaxLength is 3 while StoredTransactionStateMaxLength is 16. The two differ, so pick
        /// the constant that matches the field in question.
        /// </summary>
        public const string StateMaxLength = "3";
        public const string KeyMaxLength = "10";
        public const string ValueMaxLength = "64";
        public const string ReversalTypeMaxLength = "16";
        public const string FormMaxLength = "4096";
        public const string SignatureStatusCodeMaxLength = "50";
        public const string ResponseMaxLength = "4096";
        public const string RequestMaxLength = "4096";
        public const string MerchantIdMaxLength = "50";
        public const string TransactionDateTimeMaxLength = "35";
        public const string CustomerNameMaxLength = "100";
        public const string BillingAddress1MaxLength = "50";
        public const string BillingAddress2MaxLength = "50";
        public const string BillingCityMaxLength = "40";
        public const string BillingEmailMaxLength = "80";
        public const string BillingNameMaxLength = "100";
        public const string BillingPhoneMaxLength = "20";
        public const string BillingPostalCodeMaxLength = "20";
        public const string BillingStateMaxLength = "30";
        public const string UserMessageMaxLength = "4096";
        public const string DeveloperMessageMaxLength = "4096";
        public const string ErrorTypeMaxLength = "1000";
        public const string ExceptionMessageMaxLength = "4096";
        public const string ExceptionTypeFullNameMaxLength = "100";
        public const string ExceptionTypeShortNameMaxLength = "100";
        public const string HrefMaxLength = "2048";
        public const string MethodMaxLength = "10";
        public const string ApplicationIdMaxLength = "40";
        public const string ApplicationNameMaxLength = "50";
        public const string ApplicationVersionMaxLength = "50";
        public const string AuthorizationSignatureMaxLength = "100";
        public const string AcceptorIdMaxLength = "50";
        public const string AccountIdMaxLength = "10";
        public const string AccountTokenMaxLength = "140";
        public const string AgreementNumberMaxLength = "14";
        public const string DailyRentalRateMaxLength = "10";
        public const string InsuranceChargesMaxLength = "10";
        public const string AutoRentallAuditAdjustmentCodeMaxLength = "40";
        public const string DurationMaxLength = "2";
        public const string CityMaxLength = "18";
        public const string CountryCodeMaxLength = "3";
        public const string LanguageCodeMaxLength = "2";
        public const string LanguageLength = "7";
        public const string DateMaxLength = "19";
        public const string LocationMaxLength = "38";
        public const string ReadDataMaxLength = "2000";
        public const string ResultMaxLength = "18";
        public const string DescriptionMaxLength = "500";
        public const string ApprovalNumberMaxLength = "30";
        public const string AmountIncrementMaxLength = "10";
        public const string MaximumAmountMaxLength = "10";
        public const string AmountMaxLength = "10";
        public const string MessageMaxLength = "500";
        public const string NetworkLabelMaxLength = "30";
        public const string DeviceDriverMaxLength = "50";
        public const string TransactionAmountLimitMaxLength = "10";
        public const string LodgingDateFormatMaxLength = "10";
        public const string RoomAmountMaxLength = "12";
        public const string TerminalTypeMaxLength = "32";
        /// <summary>
        /// HostResponseCodeMaxLength is 3 and ExpressResponseCodeMaxLength is 10, and their message
        /// limits differ too, at 150 and 100; keep each pair with its own field.
        /// </summary>
        public const string HostResponseCodeMaxLength = "3";
        public const string HostResponseMessageMaxLength = "150";
        public const string ExpressResponseMessageMaxLength = "100";
        public const string ExpressResponseCodeMaxLength = "10";
        public const string IdleScreenMessageMaxLength = "50";
        public const string IdleScreenImageMaxLength = "255";
        public const string AutoRentalDistanceMaxLength = "5";
        public const string CommercialCardCustomerCodeMaxLength = "40";
        public const string HealthCareAmountMaxLength = "12";
        public const string RecurringPaymentTypeMaxLength = "32";
        public const string NetworkTransactionIdMaxLength = "40";
        public const string LocationIdMaxLength = "10";
        public const string ResponseObjectTypeMaxLength = "100";
        /// <summary>
        /// The default is held in this exact casing, Usd. A case-sensitive comparison with USD
        /// would not match it.
        /// </summary>
        public const string CurrencyCodeDefaultValue = "Usd";
        public const string ApplicationIdentifierMaxLength = "16";
        public const string ApplicationLabelMaxLength = "16";
        public const string ApplicationPreferredNameMaxLength = "16";
        public const string ApplicationTransactionCounterMaxLength = "2";
        public const string CryptogramMaxLengthMaxLength = "60";
        public const string IssuerCodeTableIndexMaxLength = "2";
        public const string BarcodeSymbologyNameCodeMaxLength = "40";
        public const string StoredTransactionStateMaxLength = "16";        
        public const string ThresholdAmountMaxLength = "12";
        public const string ProvisionalAmountMaxLength = "10";
        /// <summary>
        /// The default of 1 is a single character, well within ProvisionalAmountMaxLength of 10.
        /// </summary>
        public const string ProvisionalAmountDefaultValue = "1";
        public const string CardDataKeySerialNumberMaxLength = "20";
        public const string EncryptedManualKeyedCardDataMaxLength = "200";
        public const string EncryptedFormatMaxLength = "10";
        public const string EncryptedTrack1DataMaxLength = "300";
        public const string KeySerialNumberMaxLength = "20";
        public const string MagneprintDataMaxLength = "1500";
        public const string PinBlockMaxLength = "16";
        public const string CvvMaxLength = "4";
        public const string CustomTemplateMaxLength = "4096";
        public const string QuickChipDataLifetimeMaxLength = "3";
        /// <summary>
        /// The default of 30 is two characters, inside the three-character
        /// QuickChipDataLifetimeMaxLength above.
        /// </summary>
        public const string QuickChipDataLifetimeDefaultValue = "30";
        public const string RequestIdToDeleteMaxLength = "32";
        public const string PreferredAidMaxLength = "32";
        public const string AutoRentalExtraChargesDetailMaxLength = "100";
        public const string LodgingExtraChargesDetailMaxLength = "100";
        public const string VoucherNumberMaxLength = "40";
        public const string AllowedPaymentTypesMaxLength = "40";
        public const string GetTokenTypeMaxLength = "20";
        public const string GiftPointsBalanceMaxLength = "9";
        /// <summary>
        /// Gift reward level, gift program type and the pinless conversion indicator each allow one
        /// character, while GiftCardProgramMaxLength allows two.
        /// </summary>
        public const string GiftRewardLevelMaxLength = "1";
        public const string GiftProgramTypeMaxLength = "1";
        public const string GiftCardProgramMaxLength = "2";
        public const string PinlessPosConversionIndicatorMaxLength = "1";
        public const string CardReadRetriesMaxLength = "10";
        /// <summary>
        /// The default of 1 retry sits well within CardReadRetriesMaxLength of 10 characters.
        /// </summary>
        public const string CardReadRetriesDefaultValue = "1";
        /// <summary>
        /// 32 is the length of a GUID written as bare hex digits (Guid format N); the hyphenated
        /// form, format D, is 36 characters and would not fit.
        /// </summary>
        public const string GuidFieldMaxLength = "32";
        public const string ExpressRequestTimeMaxLength = "2";
        public const string ForeignCurrencyCodeMaxLength = "3";
        public const string ForeignTransactionAmountMaxLength = "8";
        public const string ConversionRateMaxLength = "12";
        public const string DCCRequestedMaxLength = "2";
        public const string SurchargeAmountMaxLength = "12";
        public const string EstimatedAmountIndicatorMaxLength = "1";
    }
}
