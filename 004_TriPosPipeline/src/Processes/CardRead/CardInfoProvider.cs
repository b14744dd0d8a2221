/*
 * Turns any supported CardData subtype into a CardInfo with account number, expiration date and
 * cardholder name. RetrieveCardInfo converts the request id to a Guid used for logging and hands
 * off to ParseCardData, which chooses a parser by the runtime type of the card data. The
 * magnetic-stripe parsers strip sentinels from the tracks, write the result back onto the card
 * data object, and share ParseCardInfoFromSwipedCardData. Keyed parsers copy fields directly,
 * while the ICC parsers read the track 2 equivalent and EMV tags. Fields a parser cannot find keep
 * their CardInfo defaults.
 */
namespace TriPos.Pipeline.Processes.CardRead
{
    using System;
    using ServiceStack;
    using TriPos.Shared.Common;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;

    /// <summary>
    /// Provides card info given different card types.
    /// </summary>
    public class CardInfoProvider : ICardInfoProvider
    {
        public CardInfo RetrieveCardInfo(CardData cardData, string requestId)
        {
            // A null or empty id gives Guid.Empty; any other string must be a valid GUID or
            // Guid.Parse throws FormatException, and this happens before cardData is checked for
            // null.
            Guid requestGuid = requestId.IsNullOrEmpty() ? Guid.Empty : Guid.Parse(requestId);

            cardData.ThrowIfArgIsNull(nameof(cardData));

            CardInfo cardInfo = this.ParseCardData(cardData, requestGuid);

            return cardInfo;
        }

        private CardInfo ParseCardData(CardData cardData, Guid requestGuid)
        {
            CardInfo cardInfo = new CardInfo();

            // Each contactless stripe type is tested before the type its branch casts it to, so it
            // is logged under its own name; both lead to the same parser.
            if (cardData is EncryptedContactlessMagneticStripeCardData)
            {
                Log.Debug("Card data is EncryptedContactlessMagneticStripeCardData", requestGuid);
                cardInfo = this.ParseCardInfoFromEncryptedSwipedCardData((EncryptedSwipedCardData)cardData, requestGuid);
                return cardInfo;
            }
            else if (cardData is EncryptedSwipedCardData)
            {
                Log.Debug("Card data is EncryptedSwipedCardData", requestGuid);
                cardInfo = this.ParseCardInfoFromEncryptedSwipedCardData((EncryptedSwipedCardData)cardData, requestGuid);
                return cardInfo;
            }
            else if (cardData is EncryptedKeyedCardData)
            {
                Log.Debug("Card data is EncryptedKeyedCardData", requestGuid);
                cardInfo = this.ParseCardInfoEncryptedKeyedCardData((EncryptedKeyedCardData)cardData, requestGuid);
                return cardInfo;
            }
            else if (cardData is ContactlessMagneticStripeCardData)
            {
                Log.Debug("Card data is ContactlessMagneticStripeCardData", requestGuid);
                cardInfo = this.ParseCardInfoFromUnencryptedSwipedCardData((SwipedCardData)cardData, requestGuid);
                return cardInfo;
            }
            else if (cardData is SwipedCardData)
            {
                Log.Debug("Card data is SwipedCardData", requestGuid);
                cardInfo = this.ParseCardInfoFromUnencryptedSwipedCardData((SwipedCardData)cardData, requestGuid);
                return cardInfo;
            }
            else if (cardData is KeyedCardData)
            {
                Log.Debug("Card data is KeyedCardData", requestGuid);
                cardInfo = this.ParseCardInfoKeyedCardData((KeyedCardData)cardData, requestGuid);
                return cardInfo;
            }
            else if (cardData is ContactIccCardData)
            {
                Log.Debug("Card data is ContactIccCardData", requestGuid);
                cardInfo = this.ParseCardInfoFromIccCardData((ContactIccCardData)cardData, requestGuid);
                return cardInfo;
            }
            else if (cardData is ContactlessIccCardData)
            {
                // Encrypted and unencrypted contactless ICC types are matched here; any other card type
                // falls through to an empty CardInfo.
                Log.Debug("Card data is ContactlessIccCardData", requestGuid);
                cardInfo = this.ParseContactlessIccCardData((ContactlessIccCardData)cardData, requestGuid);
                return cardInfo;
            }

            return cardInfo;
        }

        private CardInfo ParseCardInfoFromEncryptedSwipedCardData(EncryptedSwipedCardData cardData, Guid requestGuid)
        {
            Log.Debug("Parsing EncryptedSwipedCardData", requestGuid);

            // Only non-blank tracks are stripped; the stripped value replaces the track on the
            // caller's card data object, so anything reading it later sees the track without
            // sentinels.
            if (!string.IsNullOrWhiteSpace(cardData.MaskedTrack1))
            {
                cardData.MaskedTrack1 = FinancialTrack1Data.RemoveSentinels(cardData.MaskedTrack1);
            }

            if (!string.IsNullOrWhiteSpace(cardData.MaskedTrack2))
            {
                cardData.MaskedTrack2 = FinancialTrack2Data.RemoveSentinels(cardData.MaskedTrack2);
            }

            return this.ParseCardInfoFromSwipedCardData(cardData.MaskedTrack1, cardData.MaskedTrack2, requestGuid);
        }

        private CardInfo ParseCardInfoFromSwipedCardData(string track1, string track2, Guid requestGuid)
        {
            CardInfo cardInfo = new CardInfo();

            FinancialTrack1Data track1Data = null;

            // Any exception from parsing track 1, including a null or blank track, is swallowed;
            // the cardholder name comes only from track 1 and stays at its default when parsing
            // fails.
            try
            {
                track1Data = FinancialTrack1Data.Parse(track1);
                // A null or empty parsed name is stored as string.Empty.
                cardInfo.CardHolderName = track1Data.Name.IsNullOrEmpty() ? string.Empty : track1Data.Name;
            }
            catch (Exception)
            {
            }

            FinancialTrack2Data track2Data = null;

            try
            {
                track2Data = FinancialTrack2Data.Parse(track2);
            }
            catch (Exception)
            {
            }

            // When neither track parses, account number and expiration date are left unset.
            if (track2Data != null)
            {
                // Each track data provides this data, so for simplicity's sake, we'll use track2
                cardInfo.AccountNumber = track2Data.AccountNumber;
                cardInfo.ExpirationDate = track2Data.ExpirationDate;
            }
            else if (track1Data != null)
            {
                cardInfo.AccountNumber = track1Data.AccountNumber;
                cardInfo.ExpirationDate = track1Data.ExpirationDate;
            }

            return cardInfo;
        }

        private CardInfo ParseCardInfoFromIccCardData(ContactIccCardData cardData, Guid requestGuid)
        {
            Log.Debug("Parsing ContactIccCardData", requestGuid);

            FinancialTrack2Data financialTrack2Data;

            try
            {
                // Encrypted contact cards are read from the masked track 2 equivalent, clear ones
                // from the plain equivalent.
                financialTrack2Data = cardData is EncryptedContactIccCardData encryptedIccCardData
                    ? FinancialTrack2Data.Parse(encryptedIccCardData.MaskedTrack2Equivalent)
                    : FinancialTrack2Data.Parse(cardData.Track2Equivalent);
            }
            catch (FormatException)
            {
                financialTrack2Data = null;
            }

            var cardInfo = new CardInfo();

            // A parsed track whose account number is blank still falls back to the EMV tag, whose
            // bytes are rendered through ToHexString.
            if (financialTrack2Data != null && !string.IsNullOrWhiteSpace(financialTrack2Data.AccountNumber))
            {
                // Prefered method to obtain the account number is through track 2 equivalent.
                cardInfo.AccountNumber = financialTrack2Data.AccountNumber;
            }
            else if (cardData.Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber))
            {
                // Otherwise, use the account number from the stored tag info, if present.
                cardInfo.AccountNumber = cardData.Tags[EmvTag.ApplicationPrimaryAccountNumber].ToHexString();
            }

            // Expiration comes only from the track 2 equivalent; no tag is consulted for it.
            if (financialTrack2Data != null)
            {
                cardInfo.ExpirationDate = financialTrack2Data.ExpirationDate;
            }

            // The CardholderName tag takes precedence over the extended one; either is decoded
            // from bytes as ASCII.
            if (cardData.Tags.ContainsKey(EmvTag.CardholderName))
            {
                cardInfo.CardHolderName = cardData.Tags[EmvTag.CardholderName].ToAsciiString();
            }
            else if (cardData.Tags.ContainsKey(EmvTag.CardholderNameExtended))
            {
                cardInfo.CardHolderName = cardData.Tags[EmvTag.CardholderNameExtended].ToAsciiString();
            }

            return cardInfo;
        }

        /// <summary>
        /// Same flow as the encrypted swipe parser, but on the clear Track1 and Track2, which are
        /// likewise rewritten on the caller's object.
        /// </summary>
        private CardInfo ParseCardInfoFromUnencryptedSwipedCardData(SwipedCardData cardData, Guid requestGuid)
        {
            Log.Debug("Parsing SwipedCardData", requestGuid);

            if (!string.IsNullOrWhiteSpace(cardData.Track1))
            {
                cardData.Track1 = FinancialTrack1Data.RemoveSentinels(cardData.Track1);
            }

            if (!string.IsNullOrWhiteSpace(cardData.Track2))
            {
                cardData.Track2 = FinancialTrack2Data.RemoveSentinels(cardData.Track2);
            }

            return this.ParseCardInfoFromSwipedCardData(cardData.Track1, cardData.Track2, requestGuid);
        }

        /// <summary>
        /// Keyed entry carries no name, so CardHolderName is set to an empty string explicitly.
        /// </summary>
        private CardInfo ParseCardInfoKeyedCardData(KeyedCardData cardData, Guid requestGuid)
        {
            Log.Debug("Parsing KeyedCardData", requestGuid);
            return new CardInfo()
            {
                AccountNumber = cardData.AccountNumber,
                CardHolderName = string.Empty,
                ExpirationDate = cardData.ExpirationDate,
            };
        }

        /// <summary>
        /// Uses the masked account number the encrypted keyed data carries, not a clear one.
        /// </summary>
        private CardInfo ParseCardInfoEncryptedKeyedCardData(EncryptedKeyedCardData cardData, Guid requestGuid)
        {
            return new CardInfo()
            {
                AccountNumber = cardData.MaskedAccountNumber,
                CardHolderName = string.Empty,
                ExpirationDate = cardData.ExpirationDate,
            };
        }

        /// <summary>
        /// Mirrors the contact ICC parser for account number and name, but assigns no
        /// ExpirationDate, so it keeps its CardInfo default.
        /// </summary>
        private CardInfo ParseContactlessIccCardData(ContactlessIccCardData cardData, Guid requestGuid)
        {
            Log.Debug("Parsing ContactlessIccCardData", requestGuid);

            FinancialTrack2Data financialTrack2Data;

            try
            {
                financialTrack2Data = cardData is EncryptedContactlessIccCardData encryptedContactlessIccCardData
                    ? FinancialTrack2Data.Parse(encryptedContactlessIccCardData.MaskedTrack2Equivalent)
                    : FinancialTrack2Data.Parse(cardData.Track2Equivalent);
            }
            catch (FormatException)
            {
                financialTrack2Data = null;
            }

            var cardInfo = new CardInfo();

            if (financialTrack2Data != null && !string.IsNullOrWhiteSpace(financialTrack2Data.AccountNumber))
            {
                // Prefered method to obtain the account number is through track 2 equivalent.
                cardInfo.AccountNumber = financialTrack2Data.AccountNumber;
            }
            else if (cardData.Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber))
            {
                // Otherwise, use the account number from the stored tag info, if present.
                cardInfo.AccountNumber = cardData.Tags[EmvTag.ApplicationPrimaryAccountNumber].ToHexString();
            }

            if (cardData.Tags.ContainsKey(EmvTag.CardholderName))
            {
                cardInfo.CardHolderName = cardData.Tags[EmvTag.CardholderName].ToAsciiString();
            }
            else if (cardData.Tags.ContainsKey(EmvTag.CardholderNameExtended))
            {
                cardInfo.CardHolderName = cardData.Tags[EmvTag.CardholderNameExtended].ToAsciiString();
            }

            return cardInfo;
        }
    }
}
