using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Express.Helpers
{
    public static class TerminalSettingsHelper
    {
        /// <summary>
        /// Determines the TerminalCardHolderPresentCode to send to Express based on the cardholder present code provided in the initialization options if available,
        /// falling back on card data, and then the market code.
        /// </summary>
        /// <param name="cardData">Card data provided in one or more chained requests.</param>
        /// <param name="cardHolderPresentCode">CardHolderPresentCodeDto provided in the initialization options</param>
        /// <param name="marketCode">MarketCodeDto provided in the initialization options</param>
        /// <returns>The effective terminal cardholder present code after evaluating all providers</returns>
        public static TerminalCardHolderPresentCode GetCardHolderPresentCode(CardData cardData, CardHolderPresentCodeDto? cardHolderPresentCode, MarketCodeDto marketCode)
        {
            // An explicit cardholder-present setting wins over both the card data and the market
            // code.
            if (cardHolderPresentCode.HasValue)
            {
                // Any value outside the listed cases falls through to the card-data and
                // market-code checks below, not to Default.
                switch (cardHolderPresentCode)
                {
                    case CardHolderPresentCodeDto.Default:
                        return TerminalCardHolderPresentCode.Default;

                    case CardHolderPresentCodeDto.Unknown:
                        return TerminalCardHolderPresentCode.Unknown;

                    case CardHolderPresentCodeDto.Present:
                        return TerminalCardHolderPresentCode.Present;

                    case CardHolderPresentCodeDto.NotPresent:
                        return TerminalCardHolderPresentCode.NotPresent;

                    case CardHolderPresentCodeDto.MailOrder:
                        return TerminalCardHolderPresentCode.MailOrder;

                    case CardHolderPresentCodeDto.PhoneOrder:
                        return TerminalCardHolderPresentCode.PhoneOrder;

                    case CardHolderPresentCodeDto.StandingAuth:
                        return TerminalCardHolderPresentCode.StandingAuth;

                    case CardHolderPresentCodeDto.ECommerce:
                        return TerminalCardHolderPresentCode.ECommerce;
                }
            }
            
            // Chip and swiped cards mean the cardholder is present; keyed and contactless data
            // fall through to the market code.
            if (cardData is ContactIccCardData || cardData is SwipedCardData)
            {
                return TerminalCardHolderPresentCode.Present;
            }

            // Recurring maps to NotPresent here but to NotPresent card, and ECommerce keeps its
            // own cardholder code; unlisted markets end at Default.
            switch (marketCode)
            {
                case MarketCodeDto.Recurring:
                    return TerminalCardHolderPresentCode.NotPresent;

                case MarketCodeDto.ECommerce:
                    return TerminalCardHolderPresentCode.ECommerce;

                case MarketCodeDto.Retail:
                case MarketCodeDto.Grocery:
                case MarketCodeDto.Petroleum:
                case MarketCodeDto.Restaurant:
                case MarketCodeDto.Healthcare:
                case MarketCodeDto.Lodging:
                    return TerminalCardHolderPresentCode.Present;
            }

            return TerminalCardHolderPresentCode.Default;
        }

        /// <summary>
        /// Determines the TerminalCardInputCode to send to Express based on card data,
        /// using the card present code for keyed card data.
        /// </summary>
        /// <remarks>
        /// This value is set based on what we know about the transaction, and (to a certain extent)
        /// what we know about what the host is capable of. Betting that Manual Keyed implies consumer input
        /// (the presence of the cvv, for instance) and that the TerminalCardPresentCode will be set correctly.
        /// There's not a reason to set it based on the entry params.
        /// </remarks>
        /// <param name="cardData">Card data provided in one or more chained requests.</param>
        /// <param name="emvFallback">EmvFallbackType value to determine if a magstripe fallback is in effect</param>
        /// <param name="cardPresentCode">Optional parameter specifying the card data input method</param>
        /// <returns>The effective terminal card input code after evaluating all providers</returns>
        public static TerminalCardInputCode GetCardInputCode(CardData cardData, EmvFallbackType emvFallback, TerminalCardPresentCode? cardPresentCode)
        {
            // Null card data is treated as keyed entry, not as Default.
            if (cardData == null)
            {
                return TerminalCardInputCode.ManualKeyed;
            }

            if (cardData is ContactIccCardData)
            {
                return TerminalCardInputCode.ChipRead;
            }

            // Contactless reads are checked before SwipedCardData, so a contactless type that is
            // also swiped would still be reported as contactless.
            if (cardData is ContactlessMagneticStripeCardData || cardData is EncryptedContactlessMagneticStripeCardData)
            {
                return TerminalCardInputCode.ContactlessMagstripeRead;
            }

            if (cardData is SwipedCardData)
            {
                // A chip failure or technical fallback becomes MagstripeReadChipReadFailure, a
                // non-technical fallback becomes MagstripeReadNonTechnicalFallback, and anything
                // else is a plain swipe.
                switch (emvFallback)
                {
                    case EmvFallbackType.Failure:
                    case EmvFallbackType.TechnicalFallback:
                        return TerminalCardInputCode.MagstripeReadChipReadFailure;

                    case EmvFallbackType.NonTechnicalFallback:
                        return TerminalCardInputCode.MagstripeReadNonTechnicalFallback;

                    default:
                        return TerminalCardInputCode.MagstripeRead;
                }
            }

            // For keyed data, a present card with no EMV fallback means the stripe failed; any
            // fallback value means the chip failed, whether or not the card is present.
            if (cardData is KeyedCardData)
            {
                if (cardPresentCode.HasValue && cardPresentCode.Value == TerminalCardPresentCode.Present)
                {
                    if (emvFallback == EmvFallbackType.None)
                    {
                        return TerminalCardInputCode.ManualKeyedMagstripeFailure;
                    }

                    return TerminalCardInputCode.ManualKeyedChipReadFailure;
                }

                if (emvFallback == EmvFallbackType.None)
                {
                    return TerminalCardInputCode.ManualKeyed;
                }

                return TerminalCardInputCode.ManualKeyedChipReadFailure;
            }

            // Reached only for card data of a type not listed above.
            return TerminalCardInputCode.Default;
        }

        /// <summary>
        /// Determines the TerminalCardPresentCode to send to Express based on card data if available,
        /// falling back on the cardholder present code provided in the initialization options, and then the market code.
        /// </summary>
        /// <param name="cardData">Card data provided in one or more chained requests.</param>
        /// <param name="cardholderPresentCode">CardHolderPresentCodeDto provided in the initialization options</param>
        /// <param name="marketCode">MarketCodeDto provided in the initialization options</param>
        /// <returns>The effective terminal card present code after evaluating all providers</returns>
        public static TerminalCardPresentCode GetCardPresentCode(CardData cardData, CardHolderPresentCodeDto? cardholderPresentCode, MarketCodeDto marketCode)
        {
            // Here the card data is checked first, unlike the cardholder code, so a chip or swipe
            // read is Present even if settings say the cardholder is absent.
            if (cardData is ContactIccCardData || cardData is SwipedCardData)
            {
                return TerminalCardPresentCode.Present;
            }

            if (cardholderPresentCode.HasValue)
            {
                // Mail, phone, standing-authorization and e-commerce orders all imply the card is
                // not present; Default or an unknown value gives Default without consulting the
                // market code.
                switch (cardholderPresentCode)
                {
                    case CardHolderPresentCodeDto.Unknown:
                        return TerminalCardPresentCode.Unknown;

                    case CardHolderPresentCodeDto.Present:
                        return TerminalCardPresentCode.Present;

                    case CardHolderPresentCodeDto.NotPresent:
                    case CardHolderPresentCodeDto.MailOrder:
                    case CardHolderPresentCodeDto.PhoneOrder:
                    case CardHolderPresentCodeDto.StandingAuth:
                    case CardHolderPresentCodeDto.ECommerce:
                        return TerminalCardPresentCode.NotPresent;

                    default:
                        return TerminalCardPresentCode.Default;
                }
            }

            switch (marketCode)
            {
                case MarketCodeDto.Recurring:
                case MarketCodeDto.ECommerce:
                    return TerminalCardPresentCode.NotPresent;

                case MarketCodeDto.Retail:
                case MarketCodeDto.Grocery:
                case MarketCodeDto.Petroleum:
                case MarketCodeDto.Restaurant:
                case MarketCodeDto.Healthcare:
                case MarketCodeDto.Lodging:
                    return TerminalCardPresentCode.Present;
            }

            return TerminalCardPresentCode.Default;
        }

        /// <summary>
        /// Determines the TerminalMotoEciCode to send to Express based on the MarketCode.
        /// </summary>
        /// <param name="marketCode">MarketCodeDto provided in the initialization options</param>
        /// <returns>The effective terminal moto eci code after evaluating all providers</returns>
        public static TerminalMotoEciCode GetMotoEciCode(MarketCodeDto marketCode)
        {
            // Card-present markets send NotUsed; unlisted market codes give Default.
            switch (marketCode)
            {
                case MarketCodeDto.Recurring:
                    return TerminalMotoEciCode.Single;

                case MarketCodeDto.ECommerce:
                    return TerminalMotoEciCode.NonAuthenticatedSecureECommerceTransaction;

                case MarketCodeDto.Retail:
                case MarketCodeDto.Grocery:
                case MarketCodeDto.Petroleum:
                case MarketCodeDto.Restaurant:
                case MarketCodeDto.Healthcare:
                case MarketCodeDto.Lodging:
                    return TerminalMotoEciCode.NotUsed;
            }

            return TerminalMotoEciCode.Default;
        }
    }
}
