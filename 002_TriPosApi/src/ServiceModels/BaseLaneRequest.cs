/*
 * Holds the lane configuration fields shared by the IP and serial lane requests and turns them
 * into a pipeline LaneSetting. MapToLaneSetting copies most values straight across and converts
 * the nullable driver and terminal enums to their shared counterparts. From Store it copies only
 * the transaction limit, and it parses RebootTime through GetRebootTime, which turns any parse
 * failure into a RequestValidationException. The subclasses override MapToLaneSetting, call this
 * version first and then add their connection-specific fields.
 */
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

using ServiceStack;
using ServiceStack.DataAnnotations;
using System;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "baseLaneRequest")]
    public class BaseLaneRequest : ApiRequest, ILaneIdentifier
    {
        public BaseLaneRequest()
        {
            // A newly constructed request has a Store, so the mapping builds a LaneStoreConfig
            // unless Store is later set to null.
            Store = new LaneStore();
        }

        /// <summary>
        /// Description of lane.
        /// </summary>
        [Description("Description of lane.")]
        [DataMember(Name = "description")]
        [Parameters(Max = "500", DefaultParam = "")]
        public String Description { get; set; }

        /// <summary>
        /// This is nullable so an absent driver can be told apart; MapToLaneSetting maps null to
        /// the default PinPadType instead of failing.
        /// </summary>
        [DataMember(Name = "driver", IsRequired = true)]
        [Description("PIN pad driver type")]
        [ApiAllowableValues("Driver", typeof(DriverTypes))]
        [Parameters(Max = "50", DefaultParam = "")]
        public DriverTypes? Driver { get; set; }

        /// <summary>
        /// These boolean-like flags are kept as strings and handed to LaneSetting unparsed, and the
        /// Max of 5 fits "false".
        /// </summary>
        [DataMember(Name = "isContactlessMsdEntryAllowed", IsRequired = true)]
        [Description("Set to true to allow contactless entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsContactlessMsdEntryAllowed { get; set; }

        [DataMember(Name = "isContactlessEmvEntryAllowed", IsRequired = true)]
        [Description("Set to true to allow EMV contactless entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsContactlessEmvEntryAllowed { get; set; }

        [DataMember(Name = "isManualEntryAllowed", IsRequired = true)]
        [Description("Set to true to allow manual entry of card account numbers on the PIN pad.")]
        [Parameters(Max = "5", DefaultParam = "true")]
        public string IsManualEntryAllowed { get; set; }

        /// <summary>
        /// A missing laneId leaves the int default of 0, and nothing in this class checks the
        /// six-digit length given in the description.
        /// </summary>
        [Description("The desired lane ID. The lane ID should be a maximum of six digits long.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiAllowableIntValues("LaneId", typeof(int))]
        [Parameters(Max = "", DefaultParam="")]
        public int LaneId { get; set; }

        [DataMember(Name = "terminalId", IsRequired = true)]
        [Description("The Terminal ID to be passed to host.")]
        [Parameters(Max = "40", DefaultParam = "")]
        public String TerminalId { get; set; }

        [DataMember(Name = "terminalType", IsRequired = true)]
        [Description("The terminal type")]
        [ApiAllowableValues("TerminalType", typeof(TerminalTypes))]
        [Parameters(Max = "32", DefaultParam = "")]
        public TerminalTypes? TerminalType { get; set; }

        [DataMember(Name = "idleScreenMessage", IsRequired = false)]
        [ApiAllowableValues("IdleScreenMessage", typeof(string))]
        [Description("Message to display on the PIN pad when it is idle. <a href='../help/kb/idleScreen.html'>more&raquo;</a>")]
        [Parameters(Max = "50", DefaultParam="")]
        public string IdleScreenMessage { get; set; }

        [DataMember(Name = "idleScreenImage", IsRequired = false)]
        [ApiAllowableValues("IdleScreenImage", typeof(string))]
        [Description("The name of the image to display on the PIN pad when it is idle. <a href='../help/kb/idleScreen.html'>more&raquo;</a>")]
        [Parameters(Max = "255", DefaultParam = "")]
        public string IdleScreenImage { get; set; }

        /// <summary>
        /// Unlike the other flags, this one starts as the string "false", so LaneSetting receives
        /// "false" when the client never sets it.
        /// </summary>
        [DataMember(Name = "isUnattended", IsRequired = false)]
        [Description("A boolean value to indicate that the PIN pad is an unattended device.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        [ApiAllowableIntValues("IsUnattended", typeof(bool))]
        public string IsUnattended { get; set; } = "false";

        [DataMember(Name = "store", IsRequired = false)]
        [Description("store")]
        [Parameters(Max = "", DefaultParam = "")]
        public LaneStore Store { get; set; }

        /// <summary>
        /// This is kept as raw text and is only parsed, and therefore only rejected, when
        /// MapToLaneSetting calls GetRebootTime.
        /// </summary>
        [DataMember(Name = "rebootTime", IsRequired = false)]
        [Description("Device reboot time in HH:MM or HHMM 24 hour format.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string RebootTime { get; set; }

        [DataMember(Name = "isDisplayCustomAidScreen", IsRequired = false)]
        [Description("Turn On/Off Custom Multi Aid Screen.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public String IsDisplayCustomAidScreen { get; set; }

        [DataMember(Name = "preferredAid", IsRequired = false)]
        [Description("Preferred AID Selection.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public String PreferredAid { get; set; }

        /// <summary>
        /// This is milliseconds as text, for example "30000" for 30 seconds, and it is passed to
        /// LaneSetting without parsing, like CardReadTimeout.
        /// </summary>
        [DataMember(Name = "userInputTimeout", IsRequired = false)]
        [Description("Custom User Input Timeout for prompt screens.Ex: For 30 seconds is 30000 milliseconds")]
        [Parameters(Max = "10", DefaultParam = "60000")]
        public String UserInputTimeout { get; set; }

        [DataMember(Name = "cardReadTimeout", IsRequired = false)]
        [Description("Custom User Input Timeout for Card Read prompt screen.Ex: For 30 seconds is 30000 milliseconds")]
        [Parameters(Max = "10", DefaultParam = "60000")]
        public String CardReadTimeout { get; set; }

        [DataMember(Name = "isConfirmTotalAmountScreenDisplayed", IsRequired = false)]
        [Description("Set to false to ignore confirm total amount screen.")]
        [Parameters(Max = "5", DefaultParam = "true")]
        public string IsConfirmTotalAmountScreenDisplayed { get; set; }

        [DataMember(Name = "isConfirmCreditSurchargeScreenDisplayed", IsRequired = false)]
        [Description("Set to true to display confirm credit surcharge amount screen.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsConfirmCreditSurchargeScreenDisplayed { get; set; }

        internal virtual LaneSetting MapToLaneSetting()
        {
            var laneSetting = new LaneSetting
            {
                Description = Description,
                Driver = Driver.HasValue ? ((DriverTypes)Driver).ParseToEnum<Shared.Common.PinPadType>() : default(Shared.Common.PinPadType),
                TerminalId = TerminalId,
                IsContactlessMsdEntryAllowed = IsContactlessMsdEntryAllowed,
                IsContactlessEmvEntryAllowed = IsContactlessEmvEntryAllowed,
                IsConfirmTotalAmountScreenDisplayed = IsConfirmTotalAmountScreenDisplayed,
                IsConfirmCreditSurchargeScreenDisplayed = IsConfirmCreditSurchargeScreenDisplayed,
                IsManualEntryAllowed = IsManualEntryAllowed,
                LaneId = LaneId,
                TerminalType = TerminalType.HasValue ? ((TerminalTypes)TerminalType).ParseToEnum<Shared.Common.TerminalType>() : default(Shared.Common.TerminalType),
                IdleScreenMessage = IdleScreenMessage,
                IdleScreenImage = IdleScreenImage,
                IsUnattended = IsUnattended,
                Store = Store == null ? null : new LaneStoreConfig
                {
                    TransactionAmountLimit = Store.TransactionAmountLimit
                },
                RebootTime = GetRebootTime(),
                IsDisplayCustomAidScreen = IsDisplayCustomAidScreen,
                PreferredAid = PreferredAid,
                UserInputTimeout = UserInputTimeout,
                CardReadTimeout = CardReadTimeout
            };

            return laneSetting;
        }

        /// <summary>
        /// A null or empty RebootTime gives a null TimeSpan; any other value goes to the
        /// ToRebootTime extension for parsing.
        /// </summary>
        internal TimeSpan? GetRebootTime()
        {
            try
            {
                return !string.IsNullOrEmpty(RebootTime) ? RebootTime.ToRebootTime() : new TimeSpan?();
            }
            catch
            {
                // Whatever exception the parse throws is replaced by a RequestValidationException
                // that quotes the raw value, so callers deal with one validation error type, and
                // the original exception is not attached.
                throw new RequestValidationException(string.Format("Reboot time provided, {0}, is invalid.  It needs to be specified in the 24 hour HH:MM or HHMM format", RebootTime));
            }
        }
    }
}
