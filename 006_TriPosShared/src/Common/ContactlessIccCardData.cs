using System;
using Newtonsoft.Json;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class contains Contactless ICC EMV result data.
	/// </summary>
	public class ContactlessIccCardData : CardData, IIccCardData
	{
		/// <summary>
		/// Instantiates the entry mode.
		/// </summary>
		public ContactlessIccCardData()
		{
			// Sets the entry mode at construction so every instance reports contactless chip entry
			// without the caller setting it.
			EntryMode = TransactionDataEntryModeDto.ContactlessIcc;
		}

		/// <summary>
		/// Gets the cryptogram type followed by the application cryptogram value.
		/// </summary>
		public string Cryptogram
		{
			get
			{
				var cryptogramType = GetHexEmvTagOrNull(EmvTag.CryptogramInformationData);
				var offlineResult = EmvUtility.CheckOfflineResult(Tags);

				// The raw cryptogram information byte only serves as a presence check; when
				// present it is replaced by a name taken from the offline processing result. An
				// unmatched result leaves the hex value as the type.
				if (!string.IsNullOrEmpty(cryptogramType))
				{
					switch (offlineResult)
					{
						case OfflineProcessingResult.ApprovedOffline:
							cryptogramType = "TC";
							break;
						case OfflineProcessingResult.ContinueOnline:
							cryptogramType = "ARQC";
							break;
						case OfflineProcessingResult.DeclinedOffline:
							cryptogramType = "AAC";
							break;
					}
				}

				var cryptogramValue = GetHexEmvTagOrNull(EmvTag.ApplicationCryptogram);

				// Both parts must be present, otherwise null is returned; for example type "ARQC"
				// and value "1A2B" give "ARQC 1A2B".
				return string.IsNullOrEmpty(cryptogramType) || string.IsNullOrEmpty(cryptogramValue)
					? null
					: $"{cryptogramType} {cryptogramValue}";
			}
		}

		/// <summary>
		/// Gets the issuer code table index.
		/// </summary>
		public string IssuerCodeTableIndex
		{
			get { return GetHexEmvTagOrNull(EmvTag.IssuerCodeTableIndex); }
		}

		/// <summary>
		/// Gets the Application Primary Account Number.
		/// </summary>
		public string AccountNumber
		{
			get { return Tags == null || !Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber) ? null : ConvertIccAccountNumber(Tags[EmvTag.ApplicationPrimaryAccountNumber]); }
		}

		/// <summary>
		/// Gets the application identifier from EMV tags.
		/// </summary>
		public string ApplicationIdentifier
		{
			get
			{
				// Falls back from the card AID to the terminal AID and then to the dedicated file
				// name, returning the first non-empty one; if none is found the result is null or
				// empty.
				var aid = GetHexEmvTagOrNull(EmvTag.ApplicationIdentifierCard);

				if (!string.IsNullOrEmpty(aid))
				{
					return aid;
				}

				aid = GetHexEmvTagOrNull(EmvTag.ApplicationIdentifierTerminal);

				if (!string.IsNullOrEmpty(aid))
				{
					return aid;
				}

				aid = GetHexEmvTagOrNull(EmvTag.DedicatedFileName);

				return aid;
			}
		}

		/// <summary>
		/// Gets the application label from EMV tags.
		/// </summary>
		public string ApplicationLabel
		{
			get { return GetUtf8EmvTagOrNull(EmvTag.ApplicationLabel); }
		}

		/// <summary>
		/// Gets the Application version number terminal.
		/// </summary>
		public string ApplicationVersionNumberTerminal
		{
			get { return GetUtf8EmvTagOrNull(EmvTag.ApplicationVersionNumberTerminal); }
		}

		/// <summary>
		/// Gets the Application preferred name.
		/// </summary>
		public string ApplicationPreferredName
		{
			get { return GetUtf8EmvTagOrNull(EmvTag.ApplicationPreferredName); }
		}

		/// <summary>
		/// Gets the Application transaction counter.
		/// </summary>
		public string ApplicationTransactionCounter
		{
			get { return GetHexEmvTagOrNull(EmvTag.ApplicationTransactionCounter); }
		}

		/// <summary>
		/// Gets the cardholder name from EMV tags.
		/// </summary>
		public string CardholderName
		{
			// The extended cardholder name is used only when the short name tag is absent, not
			// when it is present but empty.
			get { return GetUtf8EmvTagOrNull(EmvTag.CardholderName) ?? GetUtf8EmvTagOrNull(EmvTag.CardholderNameExtended); }
		}

		/// <summary>
		/// Gets (from EMV Tags) the hexadecimal string at the given tag.
		/// </summary>
		/// <param name="tag">The EMV tag.</param>
		public string GetHexEmvTagOrNull(EmvTag tag)
		{
			// Returns null both when Tags is null and when the tag is missing, so callers cannot
			// tell those two cases apart.
			return Tags != null && Tags.ContainsKey(tag) ? Tags[tag].ToHexString() : null;
		}

		/// <summary>
		/// Gets (from EMV Tags) the UTF-8 string at the given tag.
		/// </summary>
		/// <param name="tag">The EMV tag.</param>
		public string GetUtf8EmvTagOrNull(EmvTag tag)
		{
			return Tags != null && Tags.ContainsKey(tag) ? Tags[tag].ToUtf8String() : null;
		}

		/// <summary>
		/// Gets or sets all of the TLV-encoded EMV data captured from this swipe.
		/// </summary>
		public TlvCollection Tags
		{
			get;
			set;
		}

		/// <summary>
		/// Gets (from EMV Tags) the Track2Equivalent.
		/// </summary>
		public string Track2Equivalent
		{
			get { return Tags == null || !Tags.ContainsKey(EmvTag.Track2EquivalentData) ? null : ConvertIccTrack2EquivalentData(Tags[EmvTag.Track2EquivalentData]); }
		}

		/// <summary>
		/// Converts the ICC Account Number
		/// </summary>
		/// <param name="iccAccountNumber">The account number to convert.</param>
		/// <returns>The converted number.</returns>
		public static string ConvertIccAccountNumber(byte[] iccAccountNumber)
		{
			return ConvertIccAccountNumber(iccAccountNumber.ToHexString());
		}

		/// <summary>
		/// Converts the ICC Account Number by removing the trailing padding.
		/// </summary>
		/// <param name="iccAccountNumber">The account number to convert.</param>
		/// <returns>The converted number.</returns>
		public static string ConvertIccAccountNumber(string iccAccountNumber)
		{
			if (string.IsNullOrWhiteSpace(iccAccountNumber))
			{
				return iccAccountNumber;
			}

			// The packed account number is right-padded with F nibbles to fill whole bytes; for
			// example "4111111111111111F" becomes "4111111111111111".
			return iccAccountNumber.TrimEnd('F', 'f');
		}

		/// <summary>
		/// Converts the ICC Track2 Equivalent Data from the EMV format to
		/// the magstripe format expected by most card decoders.
		/// </summary>
		/// <param name="iccTrack2Equivalent">The track 2 equivalent to convert.</param>
		/// <returns>The converted Track 2 data.</returns>
		public static string ConvertIccTrack2EquivalentData(byte[] iccTrack2Equivalent)
		{
			return ConvertIccTrack2EquivalentData(iccTrack2Equivalent.ToHexString());
		}

		/// <summary>
		/// Converts the ICC Track2 to the format required by most terminals.
		/// </summary>
		/// <param name="iccTrack2Equivalent">The encoded track 2 data.</param>
		/// <returns>The converted Track 2 data.</returns>
		public static string ConvertIccTrack2EquivalentData(string iccTrack2Equivalent)
		{
			if (string.IsNullOrWhiteSpace(iccTrack2Equivalent))
			{
				return iccTrack2Equivalent;
			}

			// Trailing F padding is removed before the separator search, so padding is never
			// mistaken for data.
			var track2 = iccTrack2Equivalent.TrimEnd('F', 'f');

			// Only the first D or d is treated as the field separator; any later one stays
			// unchanged.
			var indexSeperator = track2.IndexOfAny(new char[] { 'D', 'd' });

			if (indexSeperator >= 0)
			{
				// For example "4111111111111111D2512101" becomes "4111111111111111=2512101", the
				// magstripe separator form.
				track2 = track2.Substring(0, indexSeperator) + "=" + track2.Substring(indexSeperator + 1);
			}

			return track2;
		}
	}
}
