/*
 * Looks up pinpad prompt text for one culture from a single embedded resource set that all
 * instances share. The static lazy ResourceManager is built on first use from the resource base
 * name and this class's assembly. Each string property then calls GetString with that property's
 * own key and the instance's Culture. No strings are cached per instance, so a change to Culture
 * takes effect on the next property read. Lookup follows standard resource fallback: the exact
 * culture, then its parents, then the neutral resources. A key that is found nowhere yields null.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace TriPos.PinPads.Resources
{
    /// <summary>
    /// Provides localized pinpad prompt messages based on culture.
    /// </summary>
    public class PinPadPromptMessagesLocalized
    {
        /// <summary>
        /// Lazy with default settings builds the manager once, thread-safely, on first access, so
        /// loading the type alone opens no resources. The base name must match the manifest name of
        /// the embedded resources in this assembly, or lookups find no resource set. Renaming the
        /// class, its namespace or the resource file means updating this string to match.
        /// </summary>
        private static readonly Lazy<ResourceManager> _resourceManager = new Lazy<ResourceManager>(
            () => new ResourceManager(
                "TriPos.PinPads.Resources.PinPadPromptMessagesLocalized",
                typeof(PinPadPromptMessagesLocalized).GetTypeInfo().Assembly));

        /// <summary>
        /// Resolves the name through CultureInfo.GetCultureInfo, which returns a cached read-only
        /// culture. A null name throws ArgumentNullException and an unrecognized name can throw
        /// CultureNotFoundException, so a bad name fails at construction rather than at the first
        /// lookup.
        /// </summary>
        public PinPadPromptMessagesLocalized(string culture) : this(CultureInfo.GetCultureInfo(culture))
        {
        }

        /// <summary>
        /// Stores the culture as given, without checks. If it is null, GetString uses the thread's
        /// current UI culture at each read.
        /// </summary>
        public PinPadPromptMessagesLocalized(CultureInfo culture)
        {
            Culture = culture;
        }

        /// <summary>
        /// Public, so callers can share the same manager, for example to read keys that have no
        /// property here. Reading it forces the lazy construction.
        /// </summary>
        public static ResourceManager ResourceManager => _resourceManager.Value;

        /// <summary>
        /// Every property below reads this at call time, so one instance can serve several
        /// languages by switching it between reads. Any other thread reading the same instance sees
        /// the change too.
        /// </summary>
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// Each property passes a literal key, which must match the resource name exactly because
        /// lookups are case-sensitive by default. For Culture fr-CA the manager tries fr-CA, then
        /// fr, then the neutral set, and returns the first hit. A key absent from all of them
        /// returns null rather than throwing.
        /// </summary>
        public string Approved => ResourceManager.GetString("Approved", Culture);
        public string Cancelled => ResourceManager.GetString("Cancelled", Culture);
        public string Configuring => ResourceManager.GetString("Configuring", Culture);
        public string ConfirmAmount => ResourceManager.GetString("ConfirmAmount", Culture);
        public string ConfirmConvenienceFeeAmount => ResourceManager.GetString("ConfirmConvenienceFeeAmount", Culture);
        public string ConfirmTipAmount => ResourceManager.GetString("ConfirmTipAmount", Culture);
        public string ConfirmTotalAmount => ResourceManager.GetString("ConfirmTotalAmount", Culture);
        public string Credit => ResourceManager.GetString("Credit", Culture);
        public string Debit => ResourceManager.GetString("Debit", Culture);
        public string Declined => ResourceManager.GetString("Declined", Culture);
        public string EnterCard => ResourceManager.GetString("EnterCard", Culture);
        /// <summary>
        /// InsertOrSlideCard and UseChipReader have no Verbose counterpart in the second group,
        /// unlike every other key from Approved through Welcome.
        /// </summary>
        public string InsertOrSlideCard => ResourceManager.GetString("InsertOrSlideCard", Culture);
        public string UseChipReader => ResourceManager.GetString("UseChipReader", Culture);
        public string EnterCashbackAmount => ResourceManager.GetString("EnterCashbackAmount", Culture);
        public string EnterCsc => ResourceManager.GetString("EnterCsc", Culture);
        public string EnterExpirationData => ResourceManager.GetString("EnterExpirationData", Culture);
        public string EnterKeyedCard => ResourceManager.GetString("EnterKeyedCard", Culture);
        public string EnterPin => ResourceManager.GetString("EnterPin", Culture);
        public string EnterPostalCode => ResourceManager.GetString("EnterPostalCode", Culture);
        public string EnterTaxAmount => ResourceManager.GetString("EnterTaxAmount", Culture);
        public string EnterTipAmount => ResourceManager.GetString("EnterTipAmount", Culture);
        public string NoneButtonText => ResourceManager.GetString("NoneButtonText", Culture);
        public string OtherButtonText => ResourceManager.GetString("OtherButtonText", Culture);
        public string PaymentAccountCreated => ResourceManager.GetString("PaymentAccountCreated", Culture);
        public string PaymentAccountCreationFailed => ResourceManager.GetString("PaymentAccountCreationFailed", Culture);
        public string PaymentAccountUpdated => ResourceManager.GetString("PaymentAccountUpdated", Culture);
        public string PaymentAccountUpdateFailed => ResourceManager.GetString("PaymentAccountUpdateFailed", Culture);
        public string Processing => ResourceManager.GetString("Processing", Culture);
        public string SelectCardType => ResourceManager.GetString("SelectCardType", Culture);
        public string SelectCashbackAmount => ResourceManager.GetString("SelectCashbackAmount", Culture);
        public string SelectTipAmount => ResourceManager.GetString("SelectTipAmount", Culture);
        public string Signature => ResourceManager.GetString("Signature", Culture);
        public string TestEnterCard => ResourceManager.GetString("TestEnterCard", Culture);
        public string ThankYou => ResourceManager.GetString("ThankYou", Culture);
        public string WantCashback => ResourceManager.GetString("WantCashback", Culture);
        public string Welcome => ResourceManager.GetString("Welcome", Culture);
        /// <summary>
        /// Each key from here to WelcomeVerbose is a separate resource entry, named by appending
        /// Verbose to a key above. The two are looked up independently, so one can exist in a
        /// culture while the other falls back or comes back null.
        /// </summary>
        public string ApprovedVerbose => ResourceManager.GetString("ApprovedVerbose", Culture);
        public string CancelledVerbose => ResourceManager.GetString("CancelledVerbose", Culture);
        public string ConfiguringVerbose => ResourceManager.GetString("ConfiguringVerbose", Culture);
        public string ConfirmAmountVerbose => ResourceManager.GetString("ConfirmAmountVerbose", Culture);
        public string ConfirmConvenienceFeeAmountVerbose => ResourceManager.GetString("ConfirmConvenienceFeeAmountVerbose", Culture);
        public string ConfirmTipAmountVerbose => ResourceManager.GetString("ConfirmTipAmountVerbose", Culture);
        public string ConfirmTotalAmountVerbose => ResourceManager.GetString("ConfirmTotalAmountVerbose", Culture);
        public string CreditVerbose => ResourceManager.GetString("CreditVerbose", Culture);
        public string DebitVerbose => ResourceManager.GetString("DebitVerbose", Culture);
        public string DeclinedVerbose => ResourceManager.GetString("DeclinedVerbose", Culture);
        public string EnterCardVerbose => ResourceManager.GetString("EnterCardVerbose", Culture);
        public string EnterCashbackAmountVerbose => ResourceManager.GetString("EnterCashbackAmountVerbose", Culture);
        public string EnterCscVerbose => ResourceManager.GetString("EnterCscVerbose", Culture);
        public string EnterExpirationDataVerbose => ResourceManager.GetString("EnterExpirationDataVerbose", Culture);
        public string EnterKeyedCardVerbose => ResourceManager.GetString("EnterKeyedCardVerbose", Culture);
        public string EnterPinVerbose => ResourceManager.GetString("EnterPinVerbose", Culture);
        public string EnterPostalCodeVerbose => ResourceManager.GetString("EnterPostalCodeVerbose", Culture);
        public string EnterTaxAmountVerbose => ResourceManager.GetString("EnterTaxAmountVerbose", Culture);
        public string EnterTipAmountVerbose => ResourceManager.GetString("EnterTipAmountVerbose", Culture);
        public string NoneButtonTextVerbose => ResourceManager.GetString("NoneButtonTextVerbose", Culture);
        public string OtherButtonTextVerbose => ResourceManager.GetString("OtherButtonTextVerbose", Culture);
        public string PaymentAccountCreatedVerbose => ResourceManager.GetString("PaymentAccountCreatedVerbose", Culture);
        public string PaymentAccountCreationFailedVerbose => ResourceManager.GetString("PaymentAccountCreationFailedVerbose", Culture);
        public string PaymentAccountUpdatedVerbose => ResourceManager.GetString("PaymentAccountUpdatedVerbose", Culture);
        public string PaymentAccountUpdateFailedVerbose => ResourceManager.GetString("PaymentAccountUpdateFailedVerbose", Culture);
        public string ProcessingVerbose => ResourceManager.GetString("ProcessingVerbose", Culture);
        public string SelectCardTypeVerbose => ResourceManager.GetString("SelectCardTypeVerbose", Culture);
        public string SelectCashbackAmountVerbose => ResourceManager.GetString("SelectCashbackAmountVerbose", Culture);
        public string SelectTipAmountVerbose => ResourceManager.GetString("SelectTipAmountVerbose", Culture);
        public string SignatureVerbose => ResourceManager.GetString("SignatureVerbose", Culture);
        public string TestEnterCardVerbose => ResourceManager.GetString("TestEnterCardVerbose", Culture);
        public string ThankYouVerbose => ResourceManager.GetString("ThankYouVerbose", Culture);
        public string WantCashbackVerbose => ResourceManager.GetString("WantCashbackVerbose", Culture);
        public string WelcomeVerbose => ResourceManager.GetString("WelcomeVerbose", Culture);
        /// <summary>
        /// From here on the keys have no Verbose variants. Each is read the same way, with one
        /// GetString call per access.
        /// </summary>
        public string GiftCardActivationDeclined => ResourceManager.GetString("GiftCardActivationDeclined", Culture);
        public string GiftCardActivationSuccessful => ResourceManager.GetString("GiftCardActivationSuccessful", Culture);
        public string BalanceQueryFailed => ResourceManager.GetString("BalanceQueryFailed", Culture);
        public string BalanceQuerySuccessful => ResourceManager.GetString("BalanceQuerySuccessful", Culture);
        public string Gift => ResourceManager.GetString("Gift", Culture);
        public string PleaseScan => ResourceManager.GetString("PleaseScan", Culture);
        public string Scanning => ResourceManager.GetString("Scanning", Culture);
        public string ConfirmEbtType => ResourceManager.GetString("ConfirmEbtType", Culture);
        public string CashBenefit => ResourceManager.GetString("CashBenefit", Culture);
        public string FoodStamp => ResourceManager.GetString("FoodStamp", Culture);
        public string Ebt => ResourceManager.GetString("Ebt", Culture);
        public string TokenCreated => ResourceManager.GetString("TokenCreated", Culture);
        public string TokenCreationFailed => ResourceManager.GetString("TokenCreationFailed", Culture);
        public string InsertOrSlideOrTapCard => ResourceManager.GetString("InsertOrSlideOrTapCard", Culture);
        public string DebitNotSupported => ResourceManager.GetString("DebitNotSupported", Culture);
        public string DebitNotAllowed => ResourceManager.GetString("DebitNotAllowed", Culture);
        public string ManualEntryNotAllowed => ResourceManager.GetString("ManualEntryNotAllowed", Culture);
        public string UnSupportedPaymentType => ResourceManager.GetString("UnSupportedPaymentType", Culture);
        public string Version => ResourceManager.GetString("Version", Culture);
        public string Lane => ResourceManager.GetString("Lane", Culture);
        public string UpdatingPleaseWait => ResourceManager.GetString("UpdatingPleaseWait", Culture);
        public string Serial => ResourceManager.GetString("Serial", Culture);
        public string TestMode => ResourceManager.GetString("TestMode", Culture);
        public string WaitingForAmount => ResourceManager.GetString("WaitingForAmount", Culture);
        public string RemoveCard => ResourceManager.GetString("RemoveCard", Culture);
        public string SelectPaymentType => ResourceManager.GetString("SelectPaymentType", Culture);
        public string PaymentTypeNotSupported => ResourceManager.GetString("PaymentTypeNotSupported", Culture);
        public string Amount => ResourceManager.GetString("Amount", Culture);
        public string InsertOrTapCard => ResourceManager.GetString("InsertOrTapCard", Culture);
        public string Sale => ResourceManager.GetString("Sale", Culture);
        public string Refund => ResourceManager.GetString("Refund", Culture);
        public string Authorization => ResourceManager.GetString("Authorization", Culture);
        public string Void => ResourceManager.GetString("Void", Culture);
        public string Return => ResourceManager.GetString("Return", Culture);
        public string Reversal => ResourceManager.GetString("Reversal", Culture);
        public string ForcePost => ResourceManager.GetString("ForcePost", Culture);
        /// <summary>
        /// Keys with extra qualifiers in their names, such as this one and SelectTipVx805, are
        /// distinct entries that the manager does not resolve as variants of another key. The
        /// caller decides which property to read.
        /// </summary>
        public string ConfirmConvenienceFeeAmountForUx => ResourceManager.GetString("ConfirmConvenienceFeeAmountForUx", Culture);
        public string SelectTipVx805 => ResourceManager.GetString("SelectTipVx805", Culture);
        public string SelectTipWithActualAmount => ResourceManager.GetString("SelectTipWithActualAmount", Culture);
        public string WantToLeaveTip => ResourceManager.GetString("WantToLeaveTip", Culture);
        public string UnableToReadCard => ResourceManager.GetString("UnableToReadCard", Culture);
        public string ConfirmCreditSurchargeAmount => ResourceManager.GetString("ConfirmCreditSurchargeAmount", Culture);
        /// <summary>
        /// This snake-case key must stay exactly as written here and in the resource file. With
        /// IgnoreCase left at its default, a spelling such as SelectYourCurrency would not match
        /// and the getter would return null.
        /// </summary>
        public string select_your_currency => ResourceManager.GetString("select_your_currency", Culture);
        /// <summary>
        /// A new prompt is added by pairing a property with a resource entry of the same key.
        /// Nothing checks that pairing at build time, so a mismatch shows up only as null text at
        /// run time.
        /// </summary>
        public string TryAnotherCard => ResourceManager.GetString("TryAnotherCard", Culture);
    }
}
