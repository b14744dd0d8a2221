using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Ingenico
    {
    /// <summary>
    /// Adds a special-case authorization tag so the pad qualifies ARC 55 and 87 instead of treating
    /// them by their plain meaning.
    /// </summary>
    public class IngenicoRbaArcQualifier
        {
        #region Constants

        /// <summary>
        /// For PF1860L (GMR3.01) internal host communication
        /// we must qualify ARC=87 (Approved except cashback)
        /// and ARC=55 (Invalid PIN) - russia only
        /// 
        /// Code Activation.cfg
        /// reference host code qualification to determine accept or decline
        /// 172 = cashback partial authorization
        /// 167 = issuer update decline
        ///
        /// Notes
        /// - 929F=04 or 929F=10 is sent to the terminal during pin preprocessing ... see ACF file
        /// - the SA type434-3 value ends up in GMR3.01 as value 172 = partial approval $20 cash back or $40 cash = or more in the ACF file
        /// - if value 172 is set, the terminal must qualify any computed issuer authentication data with a value 172 or 167
        /// - therefore when we get response ARC=87, we send the 0x10 value
        /// - and we get response ARC=55, we send the 0x05 value
        ///
        /// </summary>
        public const EmvTag SpecialCaseAuthorizationTag = (EmvTag)0x1011;
        public const string SpecialCaseAuthorizationTagDecline = "05";
        public const string SpecialCaseAuthorizationTagPartialApproval = "10";

        public const string ArcInvalidPin = "55"; 
        public const string ArcApprovedExceptCashback = "87";

        /// <summary>
        /// List of arc codes that need qualification where
        /// Key = ARC
        /// Value = Host qualification value
        /// </summary>
        internal static readonly Dictionary<string, string> ArcQualificationValues = new Dictionary<string, string>
            {
                { ArcInvalidPin, SpecialCaseAuthorizationTagDecline },
                { ArcApprovedExceptCashback, SpecialCaseAuthorizationTagPartialApproval }
            };

        #endregion

        #region Methods

        internal bool NeedToQualifyArc(string authorizationResponseCode)
            {
            if (authorizationResponseCode.IsNullorWhitespace())
                {
                return false;
                }

            // The match is exact and case-sensitive; any code other than 55 or 87 needs no
            // qualification.
            var needQual = ArcQualificationValues.Any(arcValue => arcValue.Key.Equals(authorizationResponseCode));
            
            return needQual;
            }
            
        /// <summary>
        /// Null tags or an empty code leave the tags unchanged.
        /// </summary>
        internal void AddQualifierToTags(TlvCollection tags, string authorizationResponseCode)
            {
            if (tags == null)
                {
                return;
                }
            if (authorizationResponseCode.IsNullorWhitespace())
                {
                return;
                }

            foreach (var arcQualValue in ArcQualificationValues)
                {
                if (arcQualValue.Key.Equals(authorizationResponseCode))
                    {
                    // The value is sent as a single byte, e.g. ARC 87 adds tag 0x1011 holding the
                    // byte 0x10.
                    tags.Add(SpecialCaseAuthorizationTag, new[] { Convert.ToByte(arcQualValue.Value, 16) });

                    Log.Info(
                        $"IngenicoRBA or IngenicoUPP found authorization response code {authorizationResponseCode} that needs to be qualified, adding Special Case Authorization tag (0x{(int)SpecialCaseAuthorizationTag:X2}) set to ({tags[SpecialCaseAuthorizationTag].ToAsciiString()}) to qualify it.");
                    }
                }
            }

        #endregion
        }
    }
