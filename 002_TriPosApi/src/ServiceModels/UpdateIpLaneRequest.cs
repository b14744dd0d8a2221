/*
 * Validates an IP lane update request. It checks the lane id, driver, terminal id and type, the
 * three contactless and manual entry flags, the IP address, the store amount limit and the
 * unattended flag. Each failed check adds an ApiError with a user message, and checking goes on.
 * An exception from any check ends checking and is recorded by its message, alongside the errors
 * already found.
 */
namespace TriPos.Api.ServiceModels
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Common;
    using Pipeline.Settings.Models;
    using ServiceStack;
    using Shared.Common;
    using Shared.Requests;

    /// <summary>
    /// UpdateIpLaneRequest
    /// </summary>
    [TriPosRoute("/v1/configuration/lanes/ip/{laneId}", "PUT", "ipLane", Summary = "Updates IP lanes settings")]
    [DataContract(Name = "updateIpLaneRequest")]
    public class UpdateIpLaneRequest : BaseIpLaneRequest, IReturn<UpdateIpLaneResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Validates request fields
        /// </summary>
        /// <returns>List of ApiErrors</returns>
        public List<ApiError> GetValidationErrors()
        {
            var errors = new List<ApiError>();

            try
            {
                // A lane id whose text is blank is reported as missing. Otherwise zero is the one
                // rejected value, so laneId 5 passes and 0 fails.
                if (string.IsNullOrWhiteSpace(this.LaneId.ToString()))
                {
                    errors.Add(new ApiError { UserMessage = "laneId field is required." });
                }
                else if (this.LaneId == 0)
                {
                    errors.Add(new ApiError { UserMessage = "laneId field must be an integer value and cannot be 0." });
                }

                // Enum.IsDefined requires a named DriverTypes member, so a cast number with no
                // name is reported as invalid.
                if (string.IsNullOrWhiteSpace(this.Driver.ToString()))
                {
                    errors.Add(new ApiError { UserMessage = string.Format("driver field is required. {0}", RequestValidation.GetValidEnumValuesMessage<DriverTypes>()) });
                }
                else if (!Enum.IsDefined(typeof(DriverTypes), this.Driver))
                {
                    errors.Add(new ApiError { UserMessage = string.Format("driver field does not have a valid value. {0}", RequestValidation.GetValidEnumValuesMessage<DriverTypes>()) });
                }

                // The terminal id is checked only for presence. The terminal type below follows
                // the same required-then-named-member pattern as the driver.
                if (string.IsNullOrWhiteSpace(this.TerminalId))
                {
                    errors.Add(new ApiError { UserMessage = "terminalId field is required." });
                }

                if (string.IsNullOrWhiteSpace(this.TerminalType.ToString()))
                {
                    errors.Add(new ApiError { UserMessage = string.Format("terminalType field is required. {0}", RequestValidation.GetValidEnumValuesMessage<TerminalTypes>()) });
                }
                else if (!Enum.IsDefined(typeof(TerminalTypes), this.TerminalType))
                {
                    errors.Add(new ApiError { UserMessage = string.Format("terminalType field does not have a valid value. {0}", RequestValidation.GetValidEnumValuesMessage<TerminalTypes>()) });
                }

                // The required check and the valid-value check are independent, so a missing flag
                // yields two errors. The comparison is case-sensitive, so "True" is rejected while
                // "true" passes.
                if (string.IsNullOrWhiteSpace(this.IsContactlessMsdEntryAllowed))
                {
                    errors.Add(new ApiError { UserMessage = "isContactlessMsdEntryAllowed field is required." });
                }

                if (this.IsContactlessMsdEntryAllowed != "true" && this.IsContactlessMsdEntryAllowed != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "isContactlessMsdEntryAllowed field does not have a valid value. Please use one of the following: true or false"
                    });
                }

                if (string.IsNullOrWhiteSpace(this.IsContactlessEmvEntryAllowed))
                {
                    errors.Add(new ApiError { UserMessage = "isContactlessEmvEntryAllowed field is required." });
                }

                if (this.IsContactlessEmvEntryAllowed != "true" && this.IsContactlessEmvEntryAllowed != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "isContactlessEmvEntryAllowed field does not have a valid value. Please use one of the following: true or false"
                    });
                }

                if (string.IsNullOrWhiteSpace(this.IsManualEntryAllowed))
                {
                    errors.Add(new ApiError { UserMessage = "isManualEntryAllowed field is required." });
                }

                if (this.IsManualEntryAllowed != "true" && this.IsManualEntryAllowed != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "isManualEntryAllowed field does not have a valid value. Please use one of the following: true or false"
                    });
                }

                // If Ip itself is null, reading Address throws. The catch then records that
                // exception, and the transaction limit and unattended checks are skipped.
                if (string.IsNullOrWhiteSpace(this.Ip.Address))
                {
                    errors.Add(new ApiError { UserMessage = "Address field is required." });
                }

                // With a null Store the lifted comparison is false and no error is added. A limit
                // of 0 or -5 is rejected.
                if (this.Store?.TransactionAmountLimit <= 0)
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "transactionAmountLimit must be greater than 0. Please use positive integer value."
                    });
                }               

                // IsUnattended has no separate required check, so a missing value is reported only
                // through this valid-value message.
                if (this.IsUnattended != "true" && this.IsUnattended != "false")
                {
                    errors.Add(new ApiError
                    {
                        UserMessage = "IsUnattended field does not have a valid value. Please use one of the following: true or false"
                    });
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into ExceptionMessage rather than UserMessage, and
                // errors collected before the throw are kept.
                errors.Add(new ApiError { ExceptionMessage = ex.Message });
            }

            // An empty list means every check passed.
            return errors;
        }
    }
}
