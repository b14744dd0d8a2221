/*
 * Asks a Verifone XPI pin pad for encrypted card data with the E06 command and wraps it in an
 * encrypted card data object matched to how the card was read. GetEncryptedCardDataAsync sends E06
 * and checks the E07 reply's header, response code and encryption type. It then Base64-decodes the
 * third 0x1C-separated field, parses it into tags with GetEncryptedCardDataTags, and hands them to
 * GetEncryptedCardDataFromTags. That method picks a builder from the encrypted payment type tag
 * and the runtime type of the incoming card data. When the device reports encryption as
 * unsupported, absent or type "00", the caller's card data comes back unchanged.
 */
using System;
using System.Threading.Tasks;

using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared;
using TriPos.Shared.Logging;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
	/// <summary>
	/// Verifone XPI Encrypted Card Data Extractor
	/// </summary>
	public class XpiEncryptedCardDataExtractor : TransportDevice, IEncryptedCardDataExtractor
	{
		#region Fields
		/// <summary>
		/// Message fragments are joined as prefix + command + fragment + value, e.g. "VerifoneXPI "
		/// + "E06" + " response code is not success rc=" + "02".
		/// </summary>
		private const string VerifoneXpi = "VerifoneXPI ";
		private const string EncryptedCardDataMissingEncryptedPaymentType = "VerifoneXPI encrypted card data missing encrypted payment type";
		private const string EncryptedCardDataMissingEncryptedCardData = "VerifoneXPI encrypted card data missing encrypted card data";
		private const string EncryptedCardDataMissingEncryptedCardDataKsn = "VerifoneXPI encrypted card data missing encrypted card data KSN";
		private const string EncryptedCardDataInvalidLengthForTag = "VerifoneXPI encrypted card data invalid length for tag";
		private const string EncryptedCardDataInvalidLength = "VerifoneXPI encrypted card data invalid length for length";
		private const string EncryptedCardDataInvalidLengthForData = "VerifoneXPI encrypted card data invalid length for data";
		private const string InvalidFieldCount = " invalid field count f=";
		private const string InvalidEncryptionType = " invalid encryption type t=";
		private const string ResponseIsNull = " response is null";
		private const string InvalidResponseLength = " invalid response length l=";
		private const string ResponseCodeIsNotSuccess = " response code is not success rc=";
		#endregion
		#region Properties
		/// <summary>
		/// Request GUID
		/// </summary>
		public Guid RequestGuid { get; set; }
		#endregion
		#region Constructors
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="transport"></param>
		/// <param name="requestGuid"></param>
		public XpiEncryptedCardDataExtractor(IPinPadTransport transport, Guid requestGuid) : base(transport, null, null)
		{
			// The GUID is passed to every Log call so entries from one request can be correlated.
			RequestGuid = requestGuid;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Get Encrypted Card Data
		/// </summary>
		/// <param name="cardData"></param>
		/// <returns></returns>
		public async Task<CardData> GetEncryptedCardDataAsync(CardData cardData)
		{
			// SWIPED
			// SWIPED + CONTACTLESS_MAGNETIC_STRIPE
			// CONTACTLESS_MAGNETIC_STRIPE
			// CONTACT_ICC
			// KEYED
			var data = await WriteReadPacketAsync("E06", triPOSUserInputTimeout).ConfigureAwait(false);
			// A null read is an error, unlike the short "99" reply below, which is treated as a
			// normal outcome.
			if (data == null)
				throw new PinPadException(PinPadErrorCode.Error, VerifoneXpi + "E06" + ResponseIsNull);
			// Five characters are needed for "E07" plus the two-digit response code; anything
			// shorter is only accepted when it is a bare "99".
			if (data.Length < 5)
			{
				// A reply of just "99" means encryption is off, so the original clear card data is
				// returned rather than failing the transaction.
				if (data.Length >= "99".Length && data.ToAsciiString().StartsWith("99"))
				{
					Log.Info($"VerifoneXPI E06 response indicates encryption is not enabled/supported", RequestGuid);
					return cardData;
				}

				throw new PinPadException(PinPadErrorCode.Error, VerifoneXpi + "E06" + InvalidResponseLength + $"{data.Length}");
			}

			var response = data.ToAsciiString();
			if (!response.StartsWith("E07"))
				throw new PinPadException(PinPadErrorCode.Error, VerifoneXpi + "E06" + " invalid response r=" + response.Substring(0, 5));

			// Characters 3 and 4 hold the response code; for "E070005..." this yields "00".
			var responseCode = response.Substring("E07".Length, "00".Length);
			// Both "99" (unsupported) and "01" (no encrypted data) fall back to the caller's card
			// data instead of throwing.
			if (responseCode == "99")
			{
				Log.Info($"VerifoneXPI E06 response code indicates encryption is not enabled/supported", RequestGuid);
				return cardData;
			}

			if (responseCode == "01")
			{
				Log.Info($"VerifoneXPI E06 response code indicates no encrypted data", RequestGuid);
				return cardData;
			}

			if (responseCode != "00")
				throw new PinPadException(PinPadErrorCode.Error, VerifoneXpi + "E06" + ResponseCodeIsNotSuccess + responseCode);

			// Seven characters are required so the encryption type at offset 5 can be read.
			if (data.Length < 5 + "06".Length)
				throw new PinPadException(PinPadErrorCode.Error, VerifoneXpi + "E06" + " invalid encryption type length l=" + data.Length);

			// For "E070005..." the encryption type is "05"; only "05" and "06" continue to
			// parsing, while "00" returns the input unchanged.
			var encryptionType = response.Substring(5, "06".Length);
			Log.Debug($"VerifoneXPI E06 encryption type is {encryptionType}", RequestGuid);
			if (encryptionType == "00")
				return cardData;
			if (encryptionType != "05" && encryptionType != "06")
				throw new PinPadException(PinPadErrorCode.Error, VerifoneXpi + "E06" + InvalidEncryptionType + encryptionType);
			// The split runs over the whole response, so field 0 still carries the header and
			// field 2 is the Base64 payload.
			var fields = response.Split((char)0x1C);
			if (fields.Length < 3)
				throw new PinPadException(PinPadErrorCode.Error, VerifoneXpi + "E06" + InvalidFieldCount + fields.Length);
			// Convert.FromBase64String throws FormatException on malformed text; that exception is
			// not wrapped in a PinPadException.
			var encryptedCardData = Convert.FromBase64String(fields[2]);
			var tags = GetEncryptedCardDataTags(encryptedCardData);

			return GetEncryptedCardDataFromTags(tags, cardData);
		}
		#region E06 Encrypted Card Data Response Fields
		/// <summary>
		/// These tag values are the keys GetEncryptedCardDataFromTags requires, alongside
		/// EmvTag.EncryptedPaymentType.
		/// </summary>
		protected const EmvTag E07EncryptedCardDataTag = (EmvTag)0xDF9020;
		protected const EmvTag E07EncryptedKsnTag = (EmvTag)0xDF9021;
		/// <summary>
		/// Walks the decoded payload from offset 6 as a sequence of 2-byte tag, 2-byte length and
		/// value records until the end of the array. For example, bytes 90 20 00 03 AA BB CC
		/// starting at 6, with the length bytes decoding to 3, add one tag with value AA BB CC and
		/// move i from 6 to 13.
		/// </summary>
		protected virtual TlvCollection GetEncryptedCardDataTags(byte[] data)
		{
			var tags = new TlvCollection();
			var i = 6;
			while (i < data.Length)
			{
				// Every record must start with byte 0x90; any other byte ends parsing with an
				// error that reports the byte and its offset.
				if (data[i] != 0x90) throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataInvalidTag + $"{data[i]:X2} at i={i}");
				if (data.Length - i < 2) throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataInvalidLengthForTag);
				var tag = data.ToUInt16(i, true);
				i += 2;
				if (data.Length - i < 2) throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataInvalidLength);
				var length = data.ToUInt16(i, true);
				i += 2;
				// Bounds are checked before each read, so a truncated record throws instead of
				// reading past the array.
				if (data.Length - i < length) throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataInvalidLengthForData);
				var value = new byte[length];
				Array.Copy(data, i, value, 0, length);
				i += length;
				// Each tag is added to the collection in the order it appears in the payload.
				tags.Add((EmvTag)tag, value);
			}

			return tags;
		}
		#region Errors
		private const string EncryptedCardDataInvalidEncryptedPaymentType = "VerifoneXPI encrypted card data invalid encrypted payment type t=";
		private const string EncryptedCardDataInvalidTag = "VerifoneXPI encrypted card data invalid tag t=";
		#endregion
		#endregion
		/// <summary>
		/// All three tags are checked up front so the builder methods can index the collection
		/// without further checks. The encrypted payment type is read from the first two bytes of
		/// its value.
		/// </summary>
		protected virtual CardData GetEncryptedCardDataFromTags(TlvCollection tags, CardData cardData)
		{
			if (!tags.ContainsKey(EmvTag.EncryptedPaymentType))
				throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataMissingEncryptedPaymentType);
			if (!tags.ContainsKey(E07EncryptedCardDataTag))
				throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataMissingEncryptedCardData);
			if (!tags.ContainsKey(E07EncryptedKsnTag))
				throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataMissingEncryptedCardDataKsn);
			
			var encryptedPaymentType = tags[EmvTag.EncryptedPaymentType].ToUInt16(0, true);

			switch (encryptedPaymentType)
			{
				case 0x0001:
				{
					// Type 0x0001 covers both swipe and contactless stripe, and type 0x0004 both
					// contactless chip and contactless stripe, so the concrete card data type
					// decides the result; other types cast directly and throw
					// InvalidCastException on a mismatch.
					if (cardData is ContactlessMagneticStripeCardData contactlessMagneticStripeCardData)
						return GetEncryptedContactlessMagneticStripeCardDataFromTags(tags, contactlessMagneticStripeCardData);

					return GetEncryptedSwipedCardDataFromTags(tags, (SwipedCardData)cardData);
				}
				// Type 0x0004 yields contactless ICC data when the input is
				// ContactlessIccCardData; otherwise the input must be contactless stripe data.
				case 0x0004:
				{
					if (cardData is ContactlessIccCardData contactlessIccCardData)
						return GetEncryptedContactlessIccCardDataFromTags(tags, contactlessIccCardData);

					return GetEncryptedContactlessMagneticStripeCardDataFromTags(tags, (ContactlessMagneticStripeCardData)cardData);
				}
				case 0x0002:
				{
					return GetEncryptedContactIccCardDataFromTags(tags, (ContactIccCardData)cardData);
				}
				case 0x0003:
				{
					return GetEncryptedKeyedCardDataFromTags(tags, (KeyedCardData)cardData);
				}
				// Payment types other than 1 to 4 throw; the error message shows the value in
				// decimal.
				default:
					throw new PinPadException(PinPadErrorCode.Error, EncryptedCardDataInvalidEncryptedPaymentType + encryptedPaymentType);
			}
		}
		/// <summary>
		/// The one encrypted blob and its KSN, both as hex, fill the track-1 and track-2 fields.
		/// The masked tracks are copied from the clear swiped data.
		/// </summary>
		protected virtual EncryptedSwipedCardData GetEncryptedSwipedCardDataFromTags(TlvCollection tags, SwipedCardData swipedCardData)
		{
			var encryptedCardData = new EncryptedSwipedCardData
			{
				Encryption = CardDataEncryption.Emv,
				EncryptedTrack1 = tags[E07EncryptedCardDataTag].ToHexString(),
				EncryptedTrack1Ksn = tags[E07EncryptedKsnTag].ToHexString(),
				EncryptedTrack2 = tags[E07EncryptedCardDataTag].ToHexString(),
				EncryptedTrack2Ksn = tags[E07EncryptedKsnTag].ToHexString(),
				MaskedTrack1 = swipedCardData.Track1,
				MaskedTrack2 = swipedCardData.Track2
			};
			return encryptedCardData;
		}
		protected virtual EncryptedContactlessMagneticStripeCardData GetEncryptedContactlessMagneticStripeCardDataFromTags(TlvCollection tags, ContactlessMagneticStripeCardData swipedCardData)
		{
			var encryptedCardData = new EncryptedContactlessMagneticStripeCardData
			{
				Encryption = CardDataEncryption.Emv,
				EncryptedTrack1 = tags[E07EncryptedCardDataTag].ToHexString(),
				EncryptedTrack1Ksn = tags[E07EncryptedKsnTag].ToHexString(),
				EncryptedTrack2 = tags[E07EncryptedCardDataTag].ToHexString(),
				EncryptedTrack2Ksn = tags[E07EncryptedKsnTag].ToHexString(),
				MaskedTrack1 = swipedCardData.Track1,
				MaskedTrack2 = swipedCardData.Track2
			};
			return encryptedCardData;
		}
		/// <summary>
		/// EMV tags from the clear ICC data are carried over so the result keeps the chip data next
		/// to the encrypted payload.
		/// </summary>
		protected virtual EncryptedContactIccCardData GetEncryptedContactIccCardDataFromTags(TlvCollection tags, ContactIccCardData contactIccCardData)
		{
			var encryptedCardData = new EncryptedContactIccCardData
			{
				Encryption = EmvDataEncryption.Emv,
				EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
				EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
				Tags = contactIccCardData.Tags
			};
			return encryptedCardData;
		}
		protected virtual EncryptedContactlessIccCardData GetEncryptedContactlessIccCardDataFromTags(TlvCollection tags, ContactlessIccCardData contactlessIccCardData)
		{
			var encryptedCardData = new EncryptedContactlessIccCardData
			{
				Encryption = EmvDataEncryption.Emv,
				EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
				EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
				Tags = contactlessIccCardData.Tags
			};
			return encryptedCardData;
		}
		/// <summary>
		/// Expiration date, masked account number and the security-code-not-present reason come
		/// from the keyed entry; only the account data is replaced by the encrypted payload.
		/// </summary>
		protected virtual EncryptedKeyedCardData GetEncryptedKeyedCardDataFromTags(TlvCollection tags, KeyedCardData keyedCardData)
		{
			var encryptedCardData = new EncryptedKeyedCardData
			{
				Encryption = CardDataEncryption.Emv,
				EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
				EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
				ExpirationDate = keyedCardData.ExpirationDate,
				MaskedAccountNumber = keyedCardData.AccountNumber,
				SecurityCodeNotPresentReason = keyedCardData.SecurityCodeNotPresentReason
			};
			return encryptedCardData;
		}
		#endregion
	}
}
