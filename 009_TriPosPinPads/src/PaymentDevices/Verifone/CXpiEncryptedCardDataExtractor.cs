/*
 * Turns a CXPI card data response into encrypted card data objects. The TLV data is parsed from
 * after a 6-byte prefix. When encrypted PAN tags are present, the tag handler returns the given
 * card data untouched. Otherwise it requires the payment type, encrypted data and KSN tags, and
 * picks a builder from the payment type and the runtime type of the card data. Each builder copies
 * the encrypted data and KSN tags as hex strings and takes its other fields from the unencrypted
 * card data.
 */
using System;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    public class CXpiEncryptedCardDataExtractor : XpiEncryptedCardDataExtractor
    {
        public CXpiEncryptedCardDataExtractor(IPinPadTransport transport, Guid requestGuid)
            : base(transport, requestGuid)
        {
        }

        protected override TlvCollection GetEncryptedCardDataTags(byte[] data)
        {
            //check first 6 bytes for CXPI
            var tags = TlvUtility.ParseTlvData(data, 6, data.Length - 6); // CXPI
            return tags;
        }

        protected override CardData GetEncryptedCardDataFromTags(TlvCollection tags, CardData cardData)
        {
            // This check comes before the required-tag checks, so a response carrying either PAN
            // tag needs none of the payment type, card data or KSN tags.
            if (tags.ContainsKey(CXPITags.EncryptedPanFirst12Digits) || tags.ContainsKey(CXPITags.EncryptedPanLast4Digits))
            {
                // For PayPal end to end encryption, don't parse the tags from the response. The encrypted PAN
                // and notification are retrieved by other means
                return cardData;
            }

            // The checks run in order and the first missing tag throws, so a response lacking all
            // three reports only the payment type.
            if (!tags.ContainsKey(CXPITags.EncryptedPaymentType))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneCXPI encrypted card data missing encrypted payment type");
            }
            if (!tags.ContainsKey(CXPITags.EncryptedCardData))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneCXPI encrypted card data missing encrypted card data");
            }
            if (!tags.ContainsKey(CXPITags.EncryptedCardDataKsn))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneCXPI encrypted card data missing encrypted card data KSN");
            }

            // The payment type is read as an unsigned 16-bit value from the start of the tag
            // value.
            var encryptedPaymentType = tags[CXPITags.EncryptedPaymentType].ToUInt16(0, true);
            switch (encryptedPaymentType)
            {
                case CXPITags.EncryptedPaymentTypeKeyedMagneticStripe:
                    // Keyed-stripe responses that come from a contactless read use the contactless
                    // stripe builder. Any other card data is cast to SwipedCardData, and a direct
                    // cast of a different type throws InvalidCastException rather than
                    // PinPadException.
                    if (cardData is ContactlessMagneticStripeCardData contactLessCardData)
                    {
                        return GetEncryptedContactlessMagneticStripeCardDataFromTags(tags, contactLessCardData);
                    }

                    return GetEncryptedSwipedCardDataFromTags(tags, (SwipedCardData)cardData);
                case CXPITags.EncryptedPaymentTypeTapMagneticStripe:
                    // A tap type can come with contactless chip card data, so that type is
                    // tested before the contactless stripe cast.
                    if (cardData is ContactlessIccCardData contactlessIccCardData)
                    {
                        return GetEncryptedContactlessIccCardDataFromTags(tags, contactlessIccCardData);
                    }

                    // Here the card data must be contactless stripe data, because the chip type
                    // was already taken above.
                    return GetEncryptedContactlessMagneticStripeCardDataFromTags(tags, (ContactlessMagneticStripeCardData)cardData);
                case CXPITags.EncryptedPaymentTypeEmvContactCard:
                    // Each remaining type maps to one builder, and the card data must match that
                    // builder's type or the cast throws.
                    return GetEncryptedContactIccCardDataFromTags(tags, (ContactIccCardData)cardData);
                case CXPITags.EncryptedPaymentTypeEmvContactlessCard:
                    return GetEncryptedContactlessIccCardDataFromTags(tags, (ContactlessIccCardData)cardData);
                case CXPITags.EncryptedPaymentTypeManuallyKeyedCard:
                    return GetEncryptedKeyedCardDataFromTags(tags, (KeyedCardData)cardData);
                default:
                    // The unknown value goes into the message in decimal.
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneCXPI encrypted card data invalid encrypted payment type t={encryptedPaymentType}");
            }
        }

        protected override EncryptedSwipedCardData GetEncryptedSwipedCardDataFromTags(TlvCollection tags, SwipedCardData swipedCardData)
        {
            // The one encrypted blob and its KSN fill both the track 1 and track 2 fields; only
            // the masked tracks differ, and those come from the swiped data.
            var encryptedSwipedCardData = new EncryptedSwipedCardData
            {
                Encryption = CardDataEncryption.CLSpanFormat,
                EncryptedTrack1 = tags[CXPITags.EncryptedCardData].ToHexString(),
                EncryptedTrack1Ksn = tags[CXPITags.EncryptedCardDataKsn].ToHexString(),
                EncryptedTrack2 = tags[CXPITags.EncryptedCardData].ToHexString(),
                EncryptedTrack2Ksn = tags[CXPITags.EncryptedCardDataKsn].ToHexString(),
                MaskedTrack1 = swipedCardData.Track1,
                MaskedTrack2 = swipedCardData.Track2
            };
            return encryptedSwipedCardData;
        }

        protected override EncryptedContactlessMagneticStripeCardData GetEncryptedContactlessMagneticStripeCardDataFromTags(TlvCollection tags, ContactlessMagneticStripeCardData swipedCardData)
        {
            // Same layout as the swiped builder, but the result is the contactless stripe type;
            // the parameter holds contactless stripe data despite its name.
            var encryptedSwipedCardData = new EncryptedContactlessMagneticStripeCardData
            {
                Encryption = CardDataEncryption.CLSpanFormat,
                EncryptedTrack1 = tags[CXPITags.EncryptedCardData].ToHexString(),
                EncryptedTrack1Ksn = tags[CXPITags.EncryptedCardDataKsn].ToHexString(),
                EncryptedTrack2 = tags[CXPITags.EncryptedCardData].ToHexString(),
                EncryptedTrack2Ksn = tags[CXPITags.EncryptedCardDataKsn].ToHexString(),
                MaskedTrack1 = swipedCardData.Track1,
                MaskedTrack2 = swipedCardData.Track2
            };
            return encryptedSwipedCardData;
        }

        protected override EncryptedContactIccCardData GetEncryptedContactIccCardDataFromTags(TlvCollection tags, ContactIccCardData contactIccCardData)
        {
            // Chip results carry the encrypted data and KSN once, with the EMV tags taken from the
            // given card data; the contact and contactless builders differ only in the types they
            // use.
            var encryptedContactIccCardData = new EncryptedContactIccCardData
            {
                Encryption = EmvDataEncryption.Emv,
                EncryptedData = tags[CXPITags.EncryptedCardData].ToHexString(),
                EncryptedDataKsn = tags[CXPITags.EncryptedCardDataKsn].ToHexString(),
                Tags = contactIccCardData.Tags
            };
            return encryptedContactIccCardData;
        }

        protected override EncryptedContactlessIccCardData GetEncryptedContactlessIccCardDataFromTags(TlvCollection tags, ContactlessIccCardData contactlessIccCardData)
        {
            var encryptedContactlessIccCardData = new EncryptedContactlessIccCardData
            {
                Encryption = EmvDataEncryption.Emv,
                EncryptedData = tags[CXPITags.EncryptedCardData].ToHexString(),
                EncryptedDataKsn = tags[CXPITags.EncryptedCardDataKsn].ToHexString(),
                Tags = contactlessIccCardData.Tags
            };
            return encryptedContactlessIccCardData;
        }

        protected override EncryptedKeyedCardData GetEncryptedKeyedCardDataFromTags(TlvCollection tags, KeyedCardData keyedCardData)
        {
            // The keyed card's account number is stored as MaskedAccountNumber, next to its expiry
            // date and security code reason.
            var encryptedKeyedCardData = new EncryptedKeyedCardData
            {
                Encryption = CardDataEncryption.CLSpanFormat,
                EncryptedData = tags[CXPITags.EncryptedCardData].ToHexString(),
                EncryptedDataKsn = tags[CXPITags.EncryptedCardDataKsn].ToHexString(),
                ExpirationDate = keyedCardData.ExpirationDate,
                MaskedAccountNumber = keyedCardData.AccountNumber,
                SecurityCodeNotPresentReason = keyedCardData.SecurityCodeNotPresentReason
            };
            return encryptedKeyedCardData;
        }
    }
}
