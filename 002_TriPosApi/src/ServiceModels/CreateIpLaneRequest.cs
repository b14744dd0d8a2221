/*
 * Validates a request that creates an IP-connected lane and collects every problem as a message
 * instead of stopping at the first. GetValidationErrors checks the lane ID, the driver, the
 * terminal fields, the three entry-mode flags, the IP address, the unattended flag and the store
 * amount limit, all inherited from BaseIpLaneRequest, and returns the list; an empty list means
 * the request passed. Any exception thrown while checking is caught and its message appended, so
 * callers always receive a list.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/configuration/lanes/ip", "POST", "ipLane", Summary = "Creates lane settings with options for IP Address and IP Port")]
    [DataContract(Name = "createIpLaneRequest")]
    public class CreateIpLaneRequest : BaseIpLaneRequest, IReturn<CreateIpLaneResponse>, IValidatable
    {
        public IList<string> GetValidationErrors()
        {
            var validationErrors = new List<string>();
            // The drivers listed here are still members of DriverTypes and pass the IsDefined
            // check, so this separate test is what rejects them.
            var excludedDriverTypes = new List<DriverTypes?>
            {
                DriverTypes.VeriFoneCXpi,
                DriverTypes.VeriFoneXpi,
                DriverTypes.VeriFoneFormAgentXpi,
                DriverTypes.IngenicoRba
            };

            // If a dereferenced member such as Ip is null, the exception lands in the catch below
            // and its message is added. The checks after that point are then skipped.
            try
            {
                if (string.IsNullOrWhiteSpace(LaneId.ToString()))
                {
                    validationErrors.Add("laneId field is required.");
                }

                else if (LaneId == 0)
                {
                    validationErrors.Add("laneId field must be an integer value and cannot be 0.");
                }

                // Driver is tested in order: blank, then not a defined enum value, then in the
                // excluded list. Only the first failing test adds a message, so a driver produces
                // at most one message, and an undefined value gets the list of valid values.
                if (string.IsNullOrWhiteSpace(Driver.ToString()))
                {
                    validationErrors.Add(string.Format("driver field is required. {0}", RequestValidation.GetValidEnumValuesMessage<DriverTypes>()));
                }

                else if (!Enum.IsDefined(typeof(DriverTypes), Driver))
                {
                    validationErrors.Add(string.Format("driver field does not have a valid value. {0}", RequestValidation.GetValidEnumValuesMessage<DriverTypes>()));
                }
                else if (excludedDriverTypes.Contains(Driver))
                {
                    validationErrors.Add((string.Format("driver value is no longer supported")));
                }

                if (string.IsNullOrWhiteSpace(TerminalId))
                {
                    validationErrors.Add("terminalId field is required.");
                }

                if (string.IsNullOrWhiteSpace(TerminalType.ToString()))
                {
                    validationErrors.Add(string.Format("terminalType field is required. {0}", RequestValidation.GetValidEnumValuesMessage<TerminalTypes>()));
                }

                else if (!Enum.IsDefined(typeof(TerminalTypes), TerminalType))
                {
                    validationErrors.Add(string.Format("terminalType field does not have a valid value. {0}", RequestValidation.GetValidEnumValuesMessage<TerminalTypes>()));
                }

                if (string.IsNullOrWhiteSpace(IsContactlessMsdEntryAllowed))
                {
                    validationErrors.Add("isContactlessMsdEntryAllowed field is required.");
                }

                // The comparison is exact, so "True" or "1" is rejected. A blank value fails both
                // this test and the required test above, which gives two messages for the field.
                // The same holds for the two flags below.
                if (IsContactlessMsdEntryAllowed != "true" && IsContactlessMsdEntryAllowed != "false")
                {
                    validationErrors.Add("isContactlessMsdEntryAllowed field does not have a valid value. Please use one of the following: true or false");
                }

                if (string.IsNullOrWhiteSpace(IsContactlessEmvEntryAllowed))
                {
                    validationErrors.Add("isContactlessEmvEntryAllowed field is required.");
                }

                if (IsContactlessEmvEntryAllowed != "true" && IsContactlessEmvEntryAllowed != "false")
                {
                    validationErrors.Add("isContactlessEmvEntryAllowed field does not have a valid value. Please use one of the following: true or false");
                }

                if (string.IsNullOrWhiteSpace(IsManualEntryAllowed))
                {
                    validationErrors.Add("isManualEntryAllowed field is required.");
                }

                if (IsManualEntryAllowed != "true" && IsManualEntryAllowed != "false")
                {
                    validationErrors.Add("isManualEntryAllowed field does not have a valid value. Please use one of the following: true or false");
                }

                if (string.IsNullOrWhiteSpace(Ip.Address))
                {
                    validationErrors.Add("Address field is required.");
                }

                // Unlike the other flags, IsUnattended has no required check, so a missing value
                // yields only this invalid-value message.
                if (IsUnattended != "true" && IsUnattended != "false")
                {
                    validationErrors.Add("IsUnattended field does not have a valid value. Please use one of the following: true or false");
                }

                // With a null Store the lifted comparison is false and no error is added. A limit
                // of 0 or below, for example -5, adds the message.
                if (Store?.TransactionAmountLimit <= 0)
                {
                    validationErrors.Add("transactionAmountLimit must be greater than 0. Please use positive integer value.");
                }
            }
            catch (Exception ex)
            {
                validationErrors.Add(ex.Message);
            }

            return validationErrors;
        }
    }
}
