/*
 * Builds the display-oriented FinancialCardDto from card data, holding the masked account number,
 * expiration, masked BIN, card logo, cardholder name and entry mode. Only encrypted swipes,
 * encrypted keyed entries and contactless magnetic-stripe reads are handled; any other type yields
 * null. The encrypted types supply their masked values, while the contactless case supplies its
 * clear tracks. Each source is wrapped in a ParsedCard, so the same accessors produce every field.
 */
namespace TriPos.Pipeline.Processes.CardRead
{
    using System;
    using ServiceStack;
    using TriPos.Pipeline.Common;
    using TriPos.Shared.Common;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Models;

    public class FinancialCardFactory : IFinancialCardFactory
    {
        public FinancialCardDto Create(CardData cardData, string requestId)
        {
            // A non-empty id must be a valid GUID or Guid.Parse throws FormatException before any
            // card data is examined.
            Guid requestGuid = requestId.IsNullOrEmpty() ? Guid.Empty : Guid.Parse(requestId);

            cardData.ThrowIfArgIsNull(nameof(cardData));

            ParsedCard parsedCard = null;

            EncryptedSwipedCardData encryptedSwipedCardData = cardData as EncryptedSwipedCardData;
            EncryptedKeyedCardData encryptedKeyedCardData = cardData as EncryptedKeyedCardData;
            ContactlessMagneticStripeCardData contactlessMagneticStripeCardData = cardData as ContactlessMagneticStripeCardData;

            // The branches are tested in this order, so card data matching more than one type
            // takes the first matching branch.
            if (encryptedSwipedCardData != null)
            {
                parsedCard = new ParsedMagStripeCard(encryptedSwipedCardData.MaskedTrack1, encryptedSwipedCardData.MaskedTrack2);
            }
            else if (encryptedKeyedCardData != null)
            {
                parsedCard = new ParsedCard(encryptedKeyedCardData.MaskedAccountNumber, encryptedKeyedCardData.ExpirationDate);
            }
            else if (contactlessMagneticStripeCardData != null)
            {
                parsedCard = new ParsedMagStripeCard(contactlessMagneticStripeCardData.Track1, contactlessMagneticStripeCardData.Track2);
            }
            else
            {
                return null;
            }

            var maskedAccountNumber = parsedCard.GetMaskedAccountNumber();
            var expiration = parsedCard.GetExpiration();
            var maskedBin = parsedCard.GetMaskedBinNumber();
            // The logo is derived from GetAccountNumber, which for the encrypted inputs is the
            // masked number.
            var cardLogo = CardLogo.Get(parsedCard?.GetAccountNumber());
            var cardHolderName = GetCardHolderName(cardData);

            return new FinancialCardDto(maskedAccountNumber, expiration, maskedBin)
            {
                CardLogo = cardLogo, CardholderName = cardHolderName, CardEntryMode = cardData.EntryMode
            };
        }

        /// <summary>
        /// Returns the track 1 name from the first type test that matches and has a non-null track
        /// 1. Keyed data yields null, as does a FormatException, while any other exception
        /// propagates.
        /// </summary>
        private string GetCardHolderName(CardData cardData)
        {
            try
            {
                if (cardData is EncryptedSwipedCardData esc && esc.MaskedTrack1 != null)
                {
                    return FinancialTrack1Data.Parse(esc.MaskedTrack1)?.Name;
                }

                if (cardData is SwipedCardData sc && sc.Track1 != null)
                {
                    return FinancialTrack1Data.Parse(sc.Track1)?.Name;
                }

                if (cardData is ContactlessMagneticStripeCardData cmsc && cmsc?.Track1 != null)
                {
                    return FinancialTrack1Data.Parse(cmsc?.Track1)?.Name;
                }

                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
