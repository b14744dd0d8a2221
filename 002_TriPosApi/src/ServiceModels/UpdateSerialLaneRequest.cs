/*
 * Defines the PUT request body for updating a serial lane's settings, plus a method that checks it
 * field by field. GetValidationErrors runs each check in turn against the inherited lane,
 * terminal, serial-port and store values. It adds a user-facing ApiError for every failure rather
 * than stopping at the first, so one call reports every problem. An exception thrown partway
 * through ends the remaining checks but keeps the errors already gathered.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using ServiceStack.FluentValidation;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// ServiceStack binds the laneId route segment to the matching LaneId property, and IReturn
    /// ties this request to UpdateSerialLaneResponse for typed clients.
    /// </summary>
    [TriPosRoute("/v1/configuration/lanes/serial/{laneId}", "PUT", "serialLane", Summary = "Updates serial lanes settings")]
    [DataContract(Name = "updateSerialLaneRequest")]
    public class UpdateSerialLaneRequest : BaseSerialLaneRequest, IReturn<UpdateSerialLaneResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Returns an empty list when every check passes. The checks are independent, so one bad
        /// request can yield several messages.
        /// </summary>
        public List<ApiError> GetValidationErrors()
        {
            var errors = new List<ApiError>();
            // Values are compared by exact ordinal string match, so "9600" passes while " 9600" or
            // "9600.0" fail. This list must stay in step with the text of the two baudRate
            // messages below.
            var validBaudRates = new[] { "75", "110", "300", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
            try
            {
                if (string.IsNullOrWhiteSpace(LaneId.ToString()))
                {
                    errors.Add(new ApiError { UserMessage = "laneId field is required." });
                }
                else if (LaneId == 0)
                {
                    // Only zero is rejected here; any other value, negatives included, passes this
                    // check.
                    errors.Add(new ApiError { UserMessage = "laneId field must be an integer value and cannot be 0." });
                }

                if (string.IsNullOrWhiteSpace(Driver.ToString()))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"driver field is required. {RequestValidation.GetValidEnumValuesMessage<DriverTypes>()}"
                    });
                }
                else if (!Enum.IsDefined(typeof(DriverTypes), Driver))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"driver field does not have a valid value. {RequestValidation.GetValidEnumValuesMessage<DriverTypes>()}"
                    });
                }

                if (string.IsNullOrWhiteSpace(TerminalId))
                {
                    errors.Add(new ApiError { UserMessage = "terminalId field is required." });
                }

                if (string.IsNullOrWhiteSpace(TerminalType.ToString()))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"terminalType field is required. {RequestValidation.GetValidEnumValuesMessage<TerminalTypes>()}"
                    });
                }
                else if (!Enum.IsDefined(typeof(TerminalTypes), TerminalType))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"terminalType field does not have a valid value. {RequestValidation.GetValidEnumValuesMessage<TerminalTypes>()}"
                    });
                }

                if (string.IsNullOrWhiteSpace(IsContactlessMsdEntryAllowed))
                {
                    errors.Add(new ApiError { UserMessage = "isContactlessMsdEntryAllowed field is required." });
                }

                // This runs even after the required check, so a null or blank value gets both
                // messages. Matching is case-sensitive, so "True" or "1" is rejected.
                if (IsContactlessMsdEntryAllowed != "true" && IsContactlessMsdEntryAllowed != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "isContactlessMsdEntryAllowed field does not have a valid value. " +
                                      $"Please use one of the following: {"true"} or {"false"}"
                    });
                }

                if (string.IsNullOrWhiteSpace(IsContactlessEmvEntryAllowed))
                {
                    errors.Add(new ApiError { UserMessage = "isContactlessEmvEntryAllowed field is required." });
                }

                if (IsContactlessEmvEntryAllowed != "true" && IsContactlessEmvEntryAllowed != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "isContactlessEmvEntryAllowed field does not have a valid value. " +
                                      $"Please use one of the following: {"true"} or {"false"}"
                    });
                }

                if (string.IsNullOrWhiteSpace(IsManualEntryAllowed))
                {
                    errors.Add(new ApiError { UserMessage = "isManualEntryAllowed field is required." });
                }

                if (IsManualEntryAllowed != "true" && IsManualEntryAllowed != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "isManualEntryAllowed field does not have a valid value. " +
                                      $"Please use one of the following: {"true"} or {"false"}"
                    });
                }

                // If reading Serial's members throws, the catch below records the exception
                // message and every later check, through the store limit, is skipped.
                if (string.IsNullOrWhiteSpace(Serial.ComPort))
                {
                    errors.Add(new ApiError { UserMessage = "comPort field is required." });
                }

                if (string.IsNullOrWhiteSpace(Serial.DataBits))
                {
                    errors.Add(new ApiError { UserMessage = "dataBits field is required." });
                }

                if (string.IsNullOrWhiteSpace(Serial.Parity))
                {
                    errors.Add(new ApiError { UserMessage = "parity field is required." });
                }

                if (string.IsNullOrWhiteSpace(Serial.StopBits.ToString()))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"stopBits field is required. {RequestValidation.GetValidEnumValuesMessage<StopBitTypes>()}"
                    });
                }
                else if (!Enum.IsDefined(typeof(StopBitTypes), Serial.StopBits))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"stopBits field does not have a valid value. {RequestValidation.GetValidEnumValuesMessage<StopBitTypes>()}"
                    });
                }

                if (string.IsNullOrWhiteSpace(Serial.Handshake.ToString()))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"handshake field is required. {RequestValidation.GetValidEnumValuesMessage<HandshakeTypes>()}"
                    });
                }
                else if (!Enum.IsDefined(typeof(HandshakeTypes), Serial.Handshake))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = $"handshake field does not have a valid value. {RequestValidation.GetValidEnumValuesMessage<HandshakeTypes>()}"
                    });
                }

                // This is a two-stage check: a blank rate gets the required message, and anything
                // else must appear in validBaudRates. Both messages list the same eleven rates.
                if (string.IsNullOrWhiteSpace(Serial.BaudRate))
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "baudRate field is required. " +
                                      "Please use one of the following values: 75, 110, 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600 or 115200"
                    });
                }
                else if (Array.IndexOf(validBaudRates, Serial.BaudRate) < 0)
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "baudRate field does not have a valid value. " +
                                      "Please use one of the following values: 75, 110, 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600 or 115200"
                    });
                }

                // Unlike the three entry flags, there is no separate required check, so a null or
                // blank value gets only this invalid-value message.
                if (IsUnattended != "true" && IsUnattended != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "IsUnattended field does not have a valid value. " +
                                      $"Please use one of the following: {"true"} or {"false"}"
                    });
                }

                // When Store is null the null-conditional yields null and the lifted <= comparison
                // is false, so no error is added. A limit of 0 or -5 adds one, and a limit of 1
                // does not.
                if (Store?.TransactionAmountLimit <= 0)
                {
                    errors.Add(new ApiError { UserMessage = "transactionAmountLimit must be greater than 0. Please use positive integer value." });
                }
            }
            catch (Exception ex)
            {
                // The text is stored as ExceptionMessage rather than UserMessage, which keeps it
                // apart from validation failures. Errors added before the throw are returned with
                // it.
                errors.Add(new ApiError { ExceptionMessage = ex.Message });
            }

            return errors;
        }
    }
}
