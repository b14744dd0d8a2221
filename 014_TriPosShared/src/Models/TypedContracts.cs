/*
 * Generic process result plus the EMV data returned with a transaction. The EMV model builds its
 * tag lists once when the class loads. Each instance copies chip card fields and looks up terminal
 * action codes by the application identifier's RID. It also builds receipt tags, with the account
 * number masked.
 */
using System;
using System.Collections.Generic;
using ServiceStack;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Configuration;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using System.Linq;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Wraps one result value of any type with the base error handling. The parameterless form
    /// starts with the type's default, which is null for reference types.
    /// </summary>
    public class TypedProcessResponse<T> : ProcessResponse
    {
        public TypedProcessResponse()
        {
            Result = default(T);
        }
        public TypedProcessResponse(T initialResult)
        {
            Result = initialResult;
        }
        public T Result { get; set; }
    }
    [DataContract(Name = "emv")]
    public class EmvDto
    {
        public static readonly EmvTag[] RequiredEmvTags;
        public static readonly EmvTag[] RequiredCommonEmvTags;
        public static readonly EmvTag[] RequiredDeclinedEmvTags;

        /// <summary>
        /// Merges the common and declined lists into RequiredEmvTags, common tags first and then
        /// declined tags not already present. The lists share three tags, so 4 plus 25 gives 26
        /// entries.
        /// </summary>
        static EmvDto()
        {
            RequiredCommonEmvTags = new[] {
                    EmvTag.ApplicationLabel,
                    EmvTag.ApplicationPreferredName,
                    EmvTag.ApplicationPrimaryAccountNumber,
                    EmvTag.IssuerCodeTableIndex,
                };
            RequiredDeclinedEmvTags = new[] {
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
                    EmvTag.UnpredictableNumber,
                };

            var allCommonTags = RequiredCommonEmvTags.ToList();
            foreach(var tag in RequiredDeclinedEmvTags)
            {
                if (!allCommonTags.Contains(tag))
                    allCommonTags.Add(tag);
            }
            RequiredEmvTags = allCommonTags.ToArray();
        }

        /// <summary>
        /// Copies the card's application fields. When the application identifier is not empty, each
        /// terminal action code comes from the first RID configuration whose RID begins that
        /// identifier. If there is no configuration list or no match, the code stays null.
        /// </summary>
        public EmvDto(IIccCardData cardData, IEnumerable<EmvTag> receiptRequiredTags, EmvConfiguration emvConfig)
        {
            ApplicationIdentifier = cardData.ApplicationIdentifier;
            ApplicationLabel = cardData.ApplicationLabel;
            ApplicationPreferredName = cardData.ApplicationPreferredName;
            ApplicationTransactionCounter = cardData.ApplicationTransactionCounter;
            Cryptogram = cardData.Cryptogram;
            IssuerCodeTableIndex = cardData.IssuerCodeTableIndex;
            if (!String.IsNullOrEmpty(ApplicationIdentifier))
            {
                TerminalActionCodeDefault = emvConfig.RidConfigurations?.FirstOrDefault(x => ApplicationIdentifier.StartsWith(x.Rid))?.TerminalActionCodeDefault;
                TerminalActionCodeDenial = emvConfig.RidConfigurations?.FirstOrDefault(x => ApplicationIdentifier.StartsWith(x.Rid))?.TerminalActionCodeDenial;
                TerminalActionCodeOnline = emvConfig.RidConfigurations?.FirstOrDefault(x => ApplicationIdentifier.StartsWith(x.Rid))?.TerminalActionCodeOnline;
            }
            // With no receipt tag list, Tags stays null rather than empty.
            if (receiptRequiredTags == null) return;

            Tags = new List<TagDto>();
            foreach (var tag in receiptRequiredTags)
            {
                // The key is the enum value in upper-case hex with at least two digits, so a value
                // of 0x5F24 gives "5F24".
                var tagDto = new TagDto() { Key = $"{(int)tag:X2}" };
                // The account number tag is skipped when the card has no value. Otherwise it is
                // passed through the Mask extension with 0, 4 and '*' before it is stored.
                if (tag == EmvTag.ApplicationPrimaryAccountNumber)
                {
                    string pan = cardData.GetHexEmvTagOrNull(tag);
                    if (pan == null) continue;
                    tagDto.Value = pan.Mask(0, 4, '*');
                }
                else
                {
                    // Other tags are added even when their value is null, so Tags can hold entries
                    // with a null Value.
                    tagDto.Value = cardData.GetHexEmvTagOrNull(tag);
                }
                Tags.Add(tagDto);
            }
        }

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

        /// <summary>
        /// The only field settable after construction. Every other field is fixed by the
        /// constructor.
        /// </summary>
        public bool PinBypassed { get; set; }
    }
}
