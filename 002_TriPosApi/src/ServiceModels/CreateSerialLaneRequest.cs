/*
 * Validates a request that creates lane settings for a device attached over a serial port.
 * GetValidationErrors checks the lane ID, driver, terminal ID and type, the three entry-mode
 * flags, the serial port settings, the store's amount limit and the unattended flag. Each failed
 * rule appends one message, so a caller sees every problem at once, and an empty list means the
 * request passed. The fields themselves come from the base serial lane class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "createSerialLaneRequest")]
    [TriPosRoute("/v1/configuration/lanes/serial", "POST", "serialLane", Summary = "Creates lane settings with options for serial device")]
    public class CreateSerialLaneRequest : BaseSerialLaneRequest, IValidatable, IReturn<CreateSerialLaneResponse>
    {
        /// <summary>
        /// Rules run in a fixed order and none returns early; each message begins with the field
        /// name so the client can match it to its input.
        /// </summary>
        public IList<string> GetValidationErrors()
        {
            var errors = new List<string>();
            // Baud rates are compared as exact strings, so "9600" passes while "9600.0" or " 9600"
            // is rejected.
            var baudRates = new[] { "75", "110", "300", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
            // These drivers are still defined enum members, so they pass the IsDefined check below
            // and are rejected only by the separate unsupported-driver branch.
            List<DriverTypes?> driverTypesNoLongerSupported = new List<DriverTypes?>
            {
                DriverTypes.VeriFoneCXpi,
                DriverTypes.VeriFoneXpi,
                DriverTypes.VeriFoneFormAgentXpi,
                DriverTypes.IngenicoRba,
            };

            // Any exception thrown while checking, for example a NullReferenceException when
            // Serial is null, is caught; errors found before it are kept, and the checks after it
            // are skipped.
            try
            {
                //validation for LaneId field
                if (string.IsNullOrWhiteSpace(this.LaneId.ToString()))
                {
                    errors.Add("laneId field is required.");
                }
                else if (this.LaneId == 0)
                {
                    // Because LaneId is an int, a lane ID left out of the payload deserializes to
                    // 0 and is reported here.
                    errors.Add("laneId field must be an integer value and cannot be 0.");
                }

                //validation for Driver field
                if (string.IsNullOrWhiteSpace(this.Driver.ToString()))
                {
                    errors.Add("driver field is required. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<DriverTypes>());
                }
                else if (!Enum.IsDefined(typeof(DriverTypes), Driver))
                {
                    // Enum.IsDefined rejects numeric values that match no named member, such as a
                    // driver value cast from an out-of-range integer.
                    errors.Add("driver field does not have a valid value. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<DriverTypes>());
                }
                else if (driverTypesNoLongerSupported.Contains(this.Driver))
                {
                    errors.Add(string.Format("driver value is no longer supported"));

                }
                //validation for TerminalId field
                if (string.IsNullOrWhiteSpace(this.TerminalId))
                {
                    errors.Add("terminalId field is required.");
                }
                //validation for TerminalType field
                if (string.IsNullOrWhiteSpace(this.TerminalType.ToString()))
                {
                    errors.Add("terminalType field is required. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<TerminalTypes>());
                }
                else if (!Enum.IsDefined(typeof(TerminalTypes), TerminalType))
                {
                    errors.Add("terminalType field does not have a valid value. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<TerminalTypes>());
                }
                if (string.IsNullOrWhiteSpace(this.IsContactlessMsdEntryAllowed))
                {
                    errors.Add("isContactlessMsdEntryAllowed field is required.");
                }
                // This check runs even after the required check above, so a missing value produces
                // two messages; the comparison is case-sensitive, so "True" also fails.
                if (IsContactlessMsdEntryAllowed != "true" && IsContactlessMsdEntryAllowed != "false")
                {
                    errors.Add("isContactlessMsdEntryAllowed field does not have a valid value. Please use one of the following: true or false");
                }

                if (string.IsNullOrWhiteSpace(this.IsContactlessEmvEntryAllowed))
                {
                    errors.Add("isContactlessEmvEntryAllowed field is required.");
                }
                if (IsContactlessEmvEntryAllowed != "true" && IsContactlessEmvEntryAllowed != "false")
                {
                    errors.Add("isContactlessEmvEntryAllowed field does not have a valid value. Please use one of the following: true or false");
                }

                if (string.IsNullOrWhiteSpace(this.IsManualEntryAllowed))
                {
                    errors.Add("isManualEntryAllowed field is required.");
                }
                if (IsManualEntryAllowed != "true" && IsManualEntryAllowed != "false")
                {
                    errors.Add("isManualEntryAllowed field does not have a valid value. Please use one of the following: true or false");
                }

                //validation for ComPort field
                if (string.IsNullOrWhiteSpace(this.Serial.ComPort))
                {
                    errors.Add("comPort field is required.");
                }
                
                //validation for DataBits field
                if (string.IsNullOrWhiteSpace(this.Serial.DataBits))
                {
                    errors.Add("dataBits field is required.");
                }
                
                //validation for Parity field
                if (string.IsNullOrWhiteSpace(this.Serial.Parity))
                {
                    errors.Add("parity field is required.");
                }
                
                //validation for StopBits field
                if (string.IsNullOrWhiteSpace(this.Serial.StopBits.ToString()))
                {
                    errors.Add("stopBits field is required. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<StopBitTypes>());
                }
                else if (!Enum.IsDefined(typeof(StopBitTypes), this.Serial.StopBits))
                {
                    errors.Add("stopBits field does not have a valid value. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<StopBitTypes>());
                }

                //validation for Handshake field
                if (string.IsNullOrWhiteSpace(this.Serial.Handshake.ToString()))
                {
                    errors.Add("handshake field is required. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<HandshakeTypes>());
                }
                else if (!Enum.IsDefined(typeof(HandshakeTypes), this.Serial.Handshake))
                {
                    errors.Add("handshake field does not have a valid value. " + Api.Common.RequestValidation.GetValidEnumValuesMessage<HandshakeTypes>());
                }
                //validation for baudRate field
                if (string.IsNullOrWhiteSpace(this.Serial.BaudRate))
                {
                    errors.Add("baudRate field is required. Please use one of the following: 75, 110, 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600 or 115200");
                }
                else if (Array.IndexOf(baudRates, this.Serial.BaudRate) < 0)
                {
                    errors.Add("baudRate field does not have a valid value. Please use one of the following: 75, 110, 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600 or 115200");
                }

                //validation for the Store object
                if (Store?.TransactionAmountLimit <= 0)
                {
                    errors.Add("transactionAmountLimit must be greater than 0. Please use positive integer value.");
                }

                // IsUnattended has no separate required check, so a null or blank value gets only
                // this invalid-value message.
                if (this.IsUnattended != "true" && this.IsUnattended != "false")
                {
                    errors.Add("IsUnattended field does not have a valid value. Please use one of the following: true or false");
                }
            }
            catch (Exception ex)
            {
                // The exception's message is added as one more validation error instead of
                // propagating to the caller.
                errors.Add(ex.Message);
            }

            return errors;
        }
    }
}
