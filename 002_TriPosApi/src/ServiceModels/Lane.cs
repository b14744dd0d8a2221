/*
 * Defines the abstract API response shape for a lane's settings, serialized under the contract
 * name "lane", with each property's JSON name, description and maximum length carried by
 * attributes. A response is built in two steps: construct a concrete subclass with the web
 * request, then call SetLaneResponseProperties with a LaneSetting. That call copies the matching
 * values across and converts the few whose types differ. Subclasses such as SerialLane override
 * the method, call this version first, and then fill their own extra section.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Pipeline.Settings.Models;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using static TriPos.Shared.Extensions.Extensions;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "lane")]
    public abstract class Lane : ApiResponse
    {
        protected Lane(IRequest webRequest)
            : base(webRequest)
        {
            // Base constructors run before derived ones, so a subclass that assigns Type in its
            // own constructor replaces this "lane" tag.
            Type = "lane";
        }

        [DataMember(Name = "laneId")]
        [Description("Lane ID for lane setting.")]
        [Parameters()]
        public int LaneId { get; set; }

        [DataMember(Name = "description")]
        [Description("Description for lane setting.")]
        [Parameters(Max = "500")]
        public string Description { get; set; }

        [DataMember(Name = "terminalType")]
        [Description("terminal type")]
        [ApiAllowableValues("TerminalType", typeof(TerminalTypes))]
        [Parameters(Max = "32")]
        public TerminalTypes? TerminalType { get; set; }

        [DataMember(Name = "driver")]
        [Description("Driver value")]
        [ApiAllowableValues("Driver", typeof(DriverTypes))]
        [Parameters(Max = "50")]
        public DriverTypes? Driver { get; set; }

        /// <summary>
        /// These yes/no switches are strings rather than booleans; the length limit of 5 is exactly
        /// enough for "false".
        /// </summary>
        [DataMember(Name = "isManualEntryAllowed")]
        [Description("If set to 'true' then manual entry of card account numbers on the PIN pad is allowed")]
        [Parameters(Max = "5")]
        public string IsManualEntryAllowed { get; set; }

        [DataMember(Name = "isContactlessMsdEntryAllowed")]
        [Description("If set to 'true' then contactless entry is allowed via the PIN pad.")]
        [Parameters(Max = "5")]
        public string IsContactlessMsdEntryAllowed { get; set; }

        [DataMember(Name = "isContactlessEmvEntryAllowed")]
        [Description("If set to 'true' then EMV contactless entry is allowed via the PIN pad.")]
        [Parameters(Max = "5")]
        public string IsContactlessEmvEntryAllowed { get; set; }

        [DataMember(Name = "isConfirmTotalAmountScreenDisplayed", IsRequired = false)]
        [Description("If set to 'false' then confirm total amount screen will be ignored in the transaction in triPOS Direct.")]
        [Parameters(Max = "5")]
        public string IsConfirmTotalAmountScreenDisplayed { get; set; }

        [DataMember(Name = "isConfirmCreditSurchargeScreenDisplayed", IsRequired = false)]
        [Description("If set to 'false' then confirm credit surcharge amount screen will be ignored in the transaction in triPOS Direct.")]
        [Parameters(Max = "5")]
        public string IsConfirmCreditSurchargeScreenDisplayed { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("Terminal ID of PIN pad.")]
        [Parameters(Max = "40")]
        public string TerminalId { get; set; }

        [DataMember(Name = "isUnattended")]
        [Description("A boolean value to indicate that the PIN pad is an unattended device.")]
        [Parameters(Max = "5")]
        public string IsUnattended { get; set; }

        [DataMember(Name = "idleScreenMessage")]
        [Description("Message to display on the PIN pad when it is idle. <a href='../help/kb/idleScreen.html'>more&raquo;</a>")]
        [Parameters(Max = "50")]
        public string IdleScreenMessage { get; set; }

        [DataMember(Name = "idleScreenImage")]
        [Description("The name of the image to display on the PIN pad when it is idle. <a href='../help/kb/idleScreen.html'>more&raquo;</a>")]
        [Parameters(Max = "255")]
        public string IdleScreenImage { get; set; }

        /// <summary>
        /// Nested store settings; SetLaneResponseProperties does no explicit mapping for this
        /// property.
        /// </summary>
        [DataMember(Name = "store")]
        [Description("Store setting for each lane.")]
        public LaneStore Store { get; set; }

        /// <summary>
        /// Holds the text form produced from the setting's reboot time, not a time type.
        /// </summary>
        [DataMember(Name = "rebootTime")]
        [Description("Device reboot time in 24 hour format HH:MM or HHMM")]
        [Parameters(Max = "5")]
        public string RebootTime { get; set; }

        [DataMember(Name = "isDisplayCustomAidScreen")]
        [Description("Turn On/Off Custom Multi Aid Screen.")]
        [Parameters(Max = "5")]
        public string IsDisplayCustomAidScreen { get; set; }

        [DataMember(Name = "preferredAid")]
        [Description("prefered AID Selection.")]
        [Parameters(Max = "32")]
        public string PreferredAid { get; set; }

        /// <summary>
        /// Milliseconds carried as text; a limit of 10 characters allows values up to 9999999999.
        /// </summary>
        [DataMember(Name = "userInputTimeout")]
        [Description("Custom User Input Timeout for prompt screens.Ex: For 30 seconds is 30000 milliseconds.")]
        [Parameters(Max = "10")]
        public string UserInputTimeout { get; set; }

        [DataMember(Name = "cardReadTimeout")]
        [Description("Custom User Input Timeout for Card Read prompt screen.Ex: For 30 seconds is 30000 milliseconds.")]
        [Parameters(Max = "10")]
        public string CardReadTimeout { get; set; }

        /// <summary>
        /// Derived lanes override this and call it before filling their own sections, so the shared
        /// fields are set first.
        /// </summary>
        internal virtual void SetLaneResponseProperties(LaneSetting laneSetting)
        {
            // Copies every same-named property from the setting onto this response. The lines
            // below then overwrite the fields whose source types need conversion.
            this.PopulateWith(laneSetting);
            // Converts by enum name, going through the string form, so the setting's driver value
            // maps to the DriverTypes member with the same name; TerminalType below follows the
            // same pattern.
            Driver = laneSetting.Driver.ToString().ToEnum<DriverTypes>();
            TerminalType = laneSetting.TerminalType.ToString().ToEnum<TerminalTypes>();
            // A null reboot time stays null because of the null-conditional call; otherwise it is
            // formatted as text.
            RebootTime = laneSetting.RebootTime?.ToRebootTimeString();
        }
    }
}
