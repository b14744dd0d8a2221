using System;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Represents the operation used to handle the XEVT response.
    /// </summary>
    public class FormEventResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        public const string Command = "XEVT";

        /// <summary>
        /// The minimum field count expected.
        /// </summary>
        private const int MinimumResponseFieldCount = 4;

        /// <summary>
        /// The control type for a key press.
        /// </summary>
        private const string XevtControlTypeHardKeyPadKeyPress = "1";

        /// <summary>
        /// The control type for a cancel key press.
        /// </summary>
        private const string XevtControlTypeHardKeyPadCancel = "27";

        /// <summary>
        /// Gets or sets the type of the control.
        /// </summary>
        /// <value>
        /// The type of the control.
        /// </value>
        public FormEventControlTypes ControlType { get; set; } = FormEventControlTypes.Undetected;

        /// <summary>
        /// Gets or sets the control identifier.
        /// </summary>
        /// <value>
        /// The control identifier.
        /// </value>
        public string ControlId { get; set; }

        /// <summary>
        /// Gets or sets the control data.
        /// </summary>
        /// <value>
        /// The control data.
        /// </value>
        public IXevtResponseControlData ControlData { get; set; }

        /// <summary>
        /// Success needs a recognised control type, an identifier and control data built for that
        /// type.
        /// </summary>
        public override bool Successful
        {
            get
            {
                return this.ControlType != FormEventControlTypes.Undetected && this.ControlId != null && this.ControlData != null;
            }
        }

        public override bool ParseResponse(byte[] response)
        {
            string receivedResponse = response.ToAsciiString();
            if (!ValidateCommandTypeAndLength(receivedResponse, Command, MinimumResponseFieldCount))
            {
                return false;
            }

            string[] xpiFields = receivedResponse.Split(PinPadConstants.SeparatorField);
            // Enum.Parse throws on a value that is neither a name nor a number of
            // FormEventControlTypes.
            this.ControlType = (FormEventControlTypes)Enum.Parse(typeof(FormEventControlTypes), xpiFields[1]);
            this.ControlId = xpiFields[2];

            switch (this.ControlType)
            {
                case FormEventControlTypes.Button:
                    // For buttons the control identifier itself is parsed as the button number, so
                    // it must be numeric.
                    this.ControlData = new XevtButtonResponseControlData(int.Parse(xpiFields[2]));
                    break;
                case FormEventControlTypes.Keypad:
                    // Keypad and hard keypad events read field four, beyond the four-field
                    // minimum, so a four-field reply throws here.
                    this.ControlData = new XevtKeyPadResponseControlData(xpiFields[3], xpiFields[4]);
                    break;
                case FormEventControlTypes.HardKeyPad:
                    this.ControlData = new XevtHardKeyPadResponseControlData(xpiFields[3], xpiFields[4]);
                    break;
                // Any other type, including a defined but unhandled one, fails the parse.
                default:
                    this.ErrorMessage = "VerifoneFAXPI XEVT response field ControlType: " + this.ControlType.ToString();
                    return false;
            }

            return true;
        }
    }
}
