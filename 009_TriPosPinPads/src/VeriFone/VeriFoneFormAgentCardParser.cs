/*
 * Turns pin pad card responses into card data objects. ParseVsdCardData strips the VSD= prefix,
 * Base64-decodes the rest and parses it as TLV, then updates or replaces the swiped or keyed card
 * data passed in. When the BIN match ID tag reads "FF", it builds a new encrypted object that
 * carries the encrypted blob and its KSN as hex, and encryption module "05" is required. Otherwise
 * it copies clear track or account tags into the given object. ExtractRfidData separately splits a
 * contactless string into tag/value records and collects them as TLV tags on a new contactless
 * card data object.
 */
namespace TriPos.PinPads.VeriFone
{
    #region Usings
    using System;
    using System.Globalization;
    using TriPos.PinPads.Exceptions;
    using TriPos.Shared.Common;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Utilities;
    #endregion

    public class VeriFoneFormAgentCardParser : IVeriFoneFormAgentCardParser
    {
        #region Constants
        /// <summary>
        /// The prefix is removed by its length only; its text is never checked against the input.
        /// </summary>
        public const string CardDataEncryptionTag = "VSD=";
        #endregion

        #region Methods
        public CardData ParseVsdCardData(string vsdData, CardData cardData, Guid requstGuid)
        {
            var lengthOfEncryptionTagPrefix = CardDataEncryptionTag.Length;
            // For example, "VSD=QUJD" leaves "QUJD". Input shorter than the prefix makes Substring
            // throw, and text that is not valid Base64 makes Convert.FromBase64String throw
            // FormatException.
            var vsdCardDataWithoutPrefix = vsdData.Substring(lengthOfEncryptionTagPrefix, vsdData.Length - lengthOfEncryptionTagPrefix);
            var rawData = Convert.FromBase64String(vsdCardDataWithoutPrefix);
            var tlvCollection = TlvUtility.ParseTlvData(rawData);
            return SetVsdCardData(cardData, tlvCollection, requstGuid);
        }

        public ContactlessMagneticStripeCardData ExtractRfidData(string rfidData, Guid requestGuid)
        {
            var cardData = new ContactlessMagneticStripeCardData();
            
            var tlvCollection = new TlvCollection();

            // Records are separated by the ASCII record separator (30), and each record splits
            // into tag and value on the group separator (29).
            var toks = rfidData.Split((char)30);
            foreach (var tok in toks)
            {
                var fields = tok.Split((char)29);

                // A record with no group separator, such as empty text after a trailing record
                // separator, is skipped.
                if (fields.Length < 2)
                    continue;

                try
                {
                    var tagHex = fields[0];
                    // The tag is read as hex, so "9F02" becomes 0x9F02 before the cast. A tag that
                    // is not hex throws FormatException, and the catch below drops that record
                    // while keeping the rest.
                    var tlvTag = (EmvTag)uint.Parse(tagHex, NumberStyles.AllowHexSpecifier);

                    var tagValue = fields[1];
                    // An empty value still records the tag, with zero bytes.
                    var tagByteValue = string.IsNullOrEmpty(tagValue) ? new byte[0] : tagValue.HexToByteArray();
                    tlvCollection.Add(tlvTag, tagByteValue);
                }
                catch (FormatException)
                {
                }
            }

            cardData.Tags = tlvCollection;

            return cardData;
        }

        /// <summary>
        /// Throws when the KSN tag is absent; otherwise returns the KSN bytes as a hex string.
        /// </summary>
        private static string GetVsdCardDataGetEncryptedBlobKsn(TlvCollection tlvCollection)
        {
            if (!tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_TrackEncryptionKsn))
                throw new PinPadException(PinPadErrorCode.Error,
                    "VeriFoneFA parse VSD card data response does not contain encrypted blob KSN");

            var encryptedEncryptionKsn = tlvCollection[EmvTag.PlatformVsdResponse_TrackEncryptionKsn];
            var encryptedEncryptionKsnHex = encryptedEncryptionKsn.ToHexString();
            return encryptedEncryptionKsnHex;
        }

        private static EncryptedSwipedCardData SetVsdEncryptedSwipedCardData(SwipedCardData swipedCardData, TlvCollection tlvCollection)
        {
            // The module check comes first, so a response that is not DUKPT throws before any
            // fields are copied.
            if (!VsdCardDataIsTripleDesDukpt(tlvCollection))
                throw new PinPadException(PinPadErrorCode.Error,
                    "VeriFoneFA parse encrypted card data is not 3DES DUKPT");

            // A contactless input gets the contactless encrypted type, so its TLV tags can be
            // carried across below.
            var encryptedSwipedCardData = swipedCardData is ContactlessMagneticStripeCardData
                ? new EncryptedContactlessMagneticStripeCardData()
                : new EncryptedSwipedCardData();
            // Masked tracks start as the incoming clear tracks, and masked tags in the response
            // replace them where present.
            encryptedSwipedCardData.MaskedTrack1 = swipedCardData.Track1;
            encryptedSwipedCardData.MaskedTrack2 = swipedCardData.Track2;
            encryptedSwipedCardData.MaskedTrack3 = swipedCardData.Track3;
            if (swipedCardData is ContactlessMagneticStripeCardData s)
            {
                ((EncryptedContactlessMagneticStripeCardData) encryptedSwipedCardData).Tags = s.Tags;
            }

            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_Track1Masked))
            {
                encryptedSwipedCardData.MaskedTrack1 = tlvCollection[EmvTag.PlatformVsdResponse_Track1Masked].ToAsciiString();
            }

            // The blob and KSN are fetched before the track checks, so a missing blob or KSN
            // throws even if no track has masked data.
            var encryptedBlob = GetVsdCardDataGetEncryptedBlob(tlvCollection);
            var encryptedBlobKsn = GetVsdCardDataGetEncryptedBlobKsn(tlvCollection);

            if (!string.IsNullOrWhiteSpace(encryptedSwipedCardData.MaskedTrack1))
            {
                // The same blob and KSN are attached to every track that has masked text.
                encryptedSwipedCardData.EncryptedTrack1 = encryptedBlob;
                encryptedSwipedCardData.EncryptedTrack1Ksn = encryptedBlobKsn;
            }

            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_Track2Masked))
            {
                encryptedSwipedCardData.MaskedTrack2 = tlvCollection[EmvTag.PlatformVsdResponse_Track2Masked].ToAsciiString();
            }

            if (!string.IsNullOrWhiteSpace(encryptedSwipedCardData.MaskedTrack2))
            {
                encryptedSwipedCardData.EncryptedTrack2 = encryptedBlob;
                encryptedSwipedCardData.EncryptedTrack2Ksn = encryptedBlobKsn;
            }

            encryptedSwipedCardData.Encryption = CardDataEncryption.TdesDukpt;

            return encryptedSwipedCardData;
        }

        private static string GetVsdCardDataGetEncryptedBlob(TlvCollection tlvCollection)
        {
            if (!tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_Encrypted))
                throw new PinPadException(PinPadErrorCode.Error,
                    "VeriFoneFA parse VSD card data response does not contain encrypted blob");

            var encryptedBlob = tlvCollection[EmvTag.PlatformVsdResponse_Encrypted];
            var encryptedBlobHex = encryptedBlob.ToHexString();
            return encryptedBlobHex;
        }        

        /// <summary>
        /// Only module "05" passes. A missing tag or any other value is logged as an error and
        /// returns false, and each caller then throws.
        /// </summary>
        private static bool VsdCardDataIsTripleDesDukpt(TlvCollection tlvCollection)
        {
            if (!tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_EncryptionModule))
            {
                Log.Error(
                    "VeriFoneFA parse VSD card data response does not contain encryption module");

                return false;
            }

            var encryptionModule = tlvCollection[EmvTag.PlatformVsdResponse_EncryptionModule].ToAsciiString();
            if (encryptionModule != "05")
            {
                Log.Error(
                    $"VeriFoneFA parse VSD card data unknown encrypted module ({encryptionModule})");
            }
            
            return encryptionModule == "05";
        }

        private static CardData SetVsdCardData(CardData cardData, TlvCollection tlvCollection, Guid requestGuid)
        {
            // Starts empty, so a response without the BIN match tag follows the clear-data path
            // below.
            var isNotISO = string.Empty;
            if (!tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_BinMatchId))
            {
                Log.Warn("VeriFoneFA parse VSD card data response does not contain card type", requestGuid);
            }
            else
            {
                isNotISO = tlvCollection[EmvTag.PlatformVsdResponse_BinMatchId].ToAsciiString();
                Log.Info($"VeriFoneFA parse VSD card data response has BIN match ID {isNotISO}", requestGuid);

                // "99" is only logged; routing depends solely on whether the value is "FF".
                if (isNotISO == "99")
                {
                    Log.Info("VeriFoneFA parse VSD card data identified as non-ISO", requestGuid);
                }
            }

            if (!tlvCollection.ContainsKey(EmvTag.U_VFI_Payment_Type))
            {
                Log.Warn("VeriFoneFA parse VSD card data response does not contain payment type", requestGuid);
            }
            else
            {
                // The payment type is decoded and logged only; it does not affect the result.
                var paymentTypeUInt16 = tlvCollection[EmvTag.U_VFI_Payment_Type].ToUInt16(0, true);
                Log.Info(
                    $"VeriFoneFA parse VSD card data payment type {paymentTypeUInt16}", requestGuid);
            }

            // Swiped data is checked before keyed data; contactless card data takes this branch
            // too, since it is a swiped type.
            var swipedCardData = cardData as SwipedCardData;
            if (swipedCardData != null)
            {
                // Any value other than "FF" fills the given object in place and returns that same
                // instance. "FF" instead returns a new encrypted object and leaves the input
                // unchanged.
                if (isNotISO != "FF")
                {         
                    SetVsdSwipedCardData(swipedCardData, tlvCollection);
                    return swipedCardData;
                }
                
                var encryptedSwipedCardData = SetVsdEncryptedSwipedCardData(swipedCardData, tlvCollection);
                return encryptedSwipedCardData;
            }

            var keyedCardData = cardData as KeyedCardData;
            if (keyedCardData != null)
            {
                if (isNotISO != "FF")
                {   
                    SetVsdKeyedCardData(keyedCardData, tlvCollection);
                    return keyedCardData;
                }

                var encryptedKeyedCardData = SetVsdEncryptedKeyedCardData(keyedCardData, tlvCollection);
                return encryptedKeyedCardData;
            }

            // Reached when cardData is neither swiped nor keyed, including when it is null.
            throw new PinPadException(PinPadErrorCode.Error,
                "VeriFoneFA parse VSD card data unknown error");
        }

        /// <summary>
        /// Only tags that are present overwrite the tracks; for absent tags the existing values are
        /// kept.
        /// </summary>
        private static void SetVsdSwipedCardData(SwipedCardData swipedCardData, TlvCollection tlvCollection)
        {
            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_Track1))
            {
                swipedCardData.Track1 = tlvCollection[EmvTag.PlatformVsdResponse_Track1].ToAsciiString();
            }

            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_Track2))
            {
                swipedCardData.Track2 = tlvCollection[EmvTag.PlatformVsdResponse_Track2].ToAsciiString();
            }

            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_Track3))
            {
                swipedCardData.Track3 = tlvCollection[EmvTag.PlatformVsdResponse_Track3].ToAsciiString();
            }
        }

        /// <summary>
        /// The masked account number, expiry and reason come from the keyed data's current values
        /// rather than from tags, and the security code itself is not copied.
        /// </summary>
        private static EncryptedKeyedCardData SetVsdEncryptedKeyedCardData(KeyedCardData keyedCardData, TlvCollection tlvCollection)
        {
            if (!VsdCardDataIsTripleDesDukpt(tlvCollection))
                throw new PinPadException(PinPadErrorCode.Error,
                    "VeriFoneFA parse VSD card data is not 3DES DUKPT");

            var encryptedBlob = GetVsdCardDataGetEncryptedBlob(tlvCollection);
            var encryptedBlobKsn = GetVsdCardDataGetEncryptedBlobKsn(tlvCollection);

            var encryptedKeyedCardData = new EncryptedKeyedCardData
            {
                ExpirationDate = keyedCardData.ExpirationDate,
                MaskedAccountNumber = keyedCardData.AccountNumber,
                SecurityCodeNotPresentReason = keyedCardData.SecurityCodeNotPresentReason,
                EncryptedData = encryptedBlob,
                EncryptedDataKsn = encryptedBlobKsn,
                Encryption = CardDataEncryption.TdesDukpt
            };
            return encryptedKeyedCardData;
        }

        /// <summary>
        /// Each field is overwritten only when its tag is present, so values already on the object
        /// survive when a tag is missing.
        /// </summary>
        private static void SetVsdKeyedCardData(KeyedCardData keyedCardData, TlvCollection tlvCollection)
        {
            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_AccountNumber))
            {
                keyedCardData.AccountNumber = tlvCollection[EmvTag.PlatformVsdResponse_AccountNumber].ToAsciiString();
            }

            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_ExpirationDate))
            {
                keyedCardData.ExpirationDate = tlvCollection[EmvTag.PlatformVsdResponse_ExpirationDate].ToAsciiString();
            }

            if (tlvCollection.ContainsKey(EmvTag.PlatformVsdResponse_SecurityCode))
            {
                keyedCardData.SecurityCode = tlvCollection[EmvTag.PlatformVsdResponse_SecurityCode].ToAsciiString();
                // This is set only when the security code tag exists. A blank value counts as
                // Illegible, and any other value as Provided.
                keyedCardData.SecurityCodeNotPresentReason = string.IsNullOrWhiteSpace(keyedCardData.SecurityCode)
                    ? SecurityCodeNotPresentReason.Illegible
                    : SecurityCodeNotPresentReason.Provided;
            }
        }
        #endregion
    }
}
