/*
 * Builds the EMV details of a chip card from the card's data and the terminal's EMV configuration.
 * The static constructor fixes the tag lists once. Each instance copies the application fields and
 * looks up terminal action codes by the application identifier's RID prefix. It then turns a
 * caller-given tag list into hex-keyed entries, with the PAN masked. After construction only
 * PinBypassed can change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Models
{
	[DataContract(Name = "emv")]
	public class EmvDto
	{
        public string ApplicationIdentifier { get; private set; }
        public string ApplicationLabel { get; private set; }
        public string ApplicationPreferredName { get; private set; }
        public string ApplicationTransactionCounter { get; private set; }
        public string TerminalActionCodeDefault { get; private set; }
        public string TerminalActionCodeDenial { get; private set; }
        public string TerminalActionCodeOnline { get; private set; }
        public string Cryptogram { get; private set; }
        public List<TagDto> Tags { get; private set; }
        public string IssuerCodeTableIndex { get; private set; }
        public bool PinBypassed { get; set; }

        /// <summary>
        /// Builds the three tag arrays once per type. RequiredEmvTags is the common list followed
        /// by each declined tag not already in it, so a tag in both lists, such as
        /// ApplicationLabel, appears once and in its common position.
        /// </summary>
        static EmvDto()
        {
            RequiredCommonEmvTags = new[]
            {
                EmvTag.ApplicationLabel,
                EmvTag.ApplicationPreferredName,
                EmvTag.ApplicationPrimaryAccountNumber,
                EmvTag.IssuerCodeTableIndex
            };
            RequiredDeclinedEmvTags = new[]
            {
                EmvTag.ApplicationLabel,
                EmvTag.ApplicationPreferredName,
                EmvTag.ApplicationUsageControl,
                EmvTag.AmountAuthorisedNumeric,
                EmvTag.AmountOtherNumeric,
                EmvTag.ApplicationCryptogram,
                EmvTag.ApplicationInterchangeProfile,
                EmvTag.ApplicationPrimaryAccountNumber,
                EmvTag.ApplicationPrimaryAccountNumberSequenceNumber,
                EmvTag.ApplicationTransactionCounter,
                EmvTag.AuthorisationResponseCode,
                EmvTag.CardholderVerificationMethodResults,
                EmvTag.CryptogramInformationData,
                EmvTag.IssuerActionCodeDefault,
                EmvTag.IssuerActionCodeDenial,
                EmvTag.IssuerActionCodeOnline,
                EmvTag.IssuerApplicationData,
                EmvTag.TerminalCountryCode,
                EmvTag.TerminalVerificationResults,
                EmvTag.TransactionCurrencyCode,
                EmvTag.TransactionDate,
                EmvTag.TransactionStatusInformation,
                EmvTag.TransactionTime,
                EmvTag.TransactionType,
                EmvTag.UnpredictableNumber
            };
            var requiredTags = RequiredCommonEmvTags.ToList();
            // Where runs lazily, so each check sees tags added earlier in this loop; a tag
            // repeated within the declined list would also be added only once.
            foreach (var tag in RequiredDeclinedEmvTags.Where(e => !requiredTags.Contains(e)))
            {
                requiredTags.Add(tag);
            }
            RequiredEmvTags = requiredTags.ToArray();
        }

        /// <summary>
        /// Union of the common and declined arrays in first-seen order, filled by the static
        /// constructor.
        /// </summary>
        public static readonly EmvTag[] RequiredEmvTags;

        /// <summary>
        /// The first source array; its four tags lead RequiredEmvTags.
        /// </summary>
        public static readonly EmvTag[] RequiredCommonEmvTags;

        /// <summary>
        /// The second source array; entries already in RequiredCommonEmvTags are skipped when
        /// building RequiredEmvTags.
        /// </summary>
        public static readonly EmvTag[] RequiredDeclinedEmvTags;

        /// <summary>
        /// cardData is used without a null check, and so is emvConfig whenever
        /// ApplicationIdentifier is non-empty. A null receiptRequiredTags is allowed and leaves
        /// Tags null rather than empty.
        /// </summary>
        public EmvDto(IIccCardData cardData, IEnumerable<EmvTag> receiptRequiredTags, EmvConfiguration emvConfig)
        {
            ApplicationIdentifier = cardData.ApplicationIdentifier;
            ApplicationLabel = cardData.ApplicationLabel;
            ApplicationPreferredName = cardData.ApplicationPreferredName;
            ApplicationTransactionCounter = cardData.ApplicationTransactionCounter;
            Cryptogram = cardData.Cryptogram;
            IssuerCodeTableIndex = cardData.IssuerCodeTableIndex;

            // With no application identifier no RID can match and StartsWith is never called, so
            // the three action codes stay null.
            if (!string.IsNullOrEmpty(ApplicationIdentifier))
            {
                // Each lookup takes the first RID configuration whose Rid is a prefix of the AID,
                // so list order decides when several match. For example, AID "ABCDEF01" matches
                // Rid "ABCD". A null list or no match gives null.
                TerminalActionCodeDefault = emvConfig.RidConfigurations?.FirstOrDefault(x => ApplicationIdentifier.StartsWith(x.Rid))?.TerminalActionCodeDefault;
                TerminalActionCodeDenial = emvConfig.RidConfigurations?.FirstOrDefault(x => ApplicationIdentifier.StartsWith(x.Rid))?.TerminalActionCodeDenial;
                TerminalActionCodeOnline = emvConfig.RidConfigurations?.FirstOrDefault(x => ApplicationIdentifier.StartsWith(x.Rid))?.TerminalActionCodeOnline;
            }

            if (receiptRequiredTags != null)
            {
                Tags = new List<TagDto>();
                foreach (var tag in receiptRequiredTags)
                {
                    // The key is the enum value in uppercase hex, padded to at least two digits:
                    // 10 becomes "0A" and 4095 becomes "FFF".
                    var tagDto = new TagDto { Key = $"{(int)tag:X2}" };

                    if (tag == EmvTag.ApplicationPrimaryAccountNumber)
                    {
                        var card_Number = cardData.GetHexEmvTagOrNull(tag);

                        // A PAN the card doesn't supply is left out of Tags entirely, unlike other
                        // tags, which are kept with a null value.
                        if (card_Number == null) continue;

                        // Only the result of Mask is stored, so the unmasked hex value read above
                        // never enters Tags.
                        tagDto.Value = card_Number.Mask(0, 4, '*');
                    }
                    else
                    {
                        // Added even when null, so Tags keeps one entry per requested tag, apart
                        // from a missing PAN.
                        tagDto.Value = cardData.GetHexEmvTagOrNull(tag);
                    }
                    Tags.Add(tagDto);
                }
            }
        }
        
    }
}
