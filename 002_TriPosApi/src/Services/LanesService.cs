/*
 * Serves the REST operations for lane settings: listing IP and serial lanes, reading, creating and
 * updating one lane, and deleting one. Existence checks run against the in-memory master
 * configuration, while reads, saves, deletes and pin pad resets go through the lane settings
 * pipeline. Create and read handlers report a missing or taken lane ID as a warning on the
 * response rather than an exception. Delete also compares the lane's kind with the kind named in
 * the request URL. The update handlers take the lane ID to save from the last URL segment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline;
using TriPos.Pipeline.Settings;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class LanesService : TriPosCloudService
    {
        /// <summary>
        /// The lane Settings Pipeline.
        /// </summary>
        private readonly ILaneSettingsPipeline laneSettingsPipeline;

        /// <summary>
        /// The master configuration
        /// </summary>
        private readonly MasterConfig masterConfig;

        /// <summary>
        /// Status description sent with the 401 status that the update handlers set when field
        /// validation fails.
        /// </summary>
        private const string InvalidFieldValues = "Invalid field values";

        public LanesService(MasterConfig masterConfig, ILaneSettingsPipeline laneSettingsPipeline)
        {
            this.laneSettingsPipeline = laneSettingsPipeline;
            this.masterConfig = masterConfig;
        }

        public DeleteLaneResponse Delete(DeleteLaneRequest request)
        {
            var apiResponse = new DeleteLaneResponse(Request)
            {
                LaneDeleted = false
            };

            using (new LoggingContext(request, apiResponse))
            {
                // AllLanes covers both kinds, so an unknown ID stops here with a warning and
                // LaneDeleted left false, before any type check.
                if (!masterConfig.Lanes.AllLanes.Exists(i => i.LaneId == request.LaneId))
                {
                    apiResponse.AddWarning($"Lane settings deletion was unsuccessful. Lane with lane ID = {request.LaneId} doesn't exist.");
                    return apiResponse;
                }

                var typeOfLane = DetermineTypeOfLane(request.LaneId);
                // With no current HTTP request the URI is null and the request kind comes back
                // empty, so the type check below accepts any lane.
                var typeOfLaneRequest = DetermineTypeOfLaneRequest(Request?.AbsoluteUri);
                if (!TypeOfLaneMatchesTypeOfRequest(typeOfLane, typeOfLaneRequest))
                {
                    // A kind mismatch, such as deleting an IP lane through the serial endpoint, is
                    // an exception rather than a warning.
                    throw new RequestValidationException($"Unable to delete a(n) {typeOfLane} lane from the {typeOfLaneRequest} lane endpoint. Please use the corresponding {typeOfLane} lane endpoint.");
                }

                apiResponse.LaneDeleted = laneSettingsPipeline.DeleteLane(request);
            }

            return apiResponse;
        }

        /// <summary>
        /// Any lane not listed among the IP lanes is reported as serial, including an ID that
        /// exists in neither list.
        /// </summary>
        internal string DetermineTypeOfLane(int laneId)
        {
            if (masterConfig.Lanes.IpLanes.Exists(l => l.LaneId == laneId))
            {
                return TypeOfLane.ip.ToString();
            }

            return TypeOfLane.serial.ToString();
        }

        /// <summary>
        /// Returns the next-to-last path segment in lower case: for "/lanes/ip/12" the split gives
        /// "", "lanes", "ip", "12", so the result is "ip". A null or blank URI gives an empty
        /// string, which TypeOfLaneMatchesTypeOfRequest treats as a match.
        /// </summary>
        internal string DetermineTypeOfLaneRequest(string uri)
        {
            if (uri.IsNullorWhitespace())
            {
                return string.Empty;
            }

            var checkLane = uri.Split('/');
            return checkLane[checkLane.Length - 2].ToLower();
        }

        /// <summary>
        /// Compares the two kinds ignoring case, so "IP" matches "ip"; an empty or blank request
        /// kind is accepted for any lane.
        /// </summary>
        internal bool TypeOfLaneMatchesTypeOfRequest(string typeOfLaneToBeDeleted, string typeOfLaneRequest)
        {
            if (typeOfLaneRequest.IsNullorWhitespace())
            {
                return true;
            }

            return typeOfLaneToBeDeleted.Equals(typeOfLaneRequest, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Handles the specified GetLanesConfigurationRequest.
        /// Returns all the IP and serial lanes' configuration settings.
        /// </summary>
        /// <param name="request">The request to get.</param>
        /// <returns>Returns all the IP and serial lanes.</returns>
        public GetLanesConfigurationResponse Get(GetLanesConfigurationRequest request)
        {
            var apiResponse = new GetLanesConfigurationResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                apiResponse.LaneSettingsToIpLanes(laneSettingsPipeline.GetIpLanes());
                apiResponse.LaneSettingsToSerialLanes(laneSettingsPipeline.GetSerialLanes());

                // The combined listing warns only when both lists are empty; one empty list alone
                // is not reported.
                if (apiResponse.SerialLanes.Count == 0 && apiResponse.IpLanes.Count == 0)
                {
                    apiResponse.AddWarning("Unable to retrieve any lane settings.");
                }
            }

            return apiResponse;
        }

        public GetLanesConfigurationResponse Get(GetIpLanesConfigurationRequest request)
        {
            // Builds the IP-only response but returns it as the shared configuration response
            // type, filling only its IP list.
            var apiResponse = new GetIpLanesConfigurationResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                apiResponse.LaneSettingsToIpLanes(laneSettingsPipeline.GetIpLanes());

                if (apiResponse.IpLanes.Count == 0)
                {
                    apiResponse.AddWarning("Unable to retrieve any lane settings.");
                }
            }

            return apiResponse;
        }

        public GetLanesConfigurationResponse Get(GetSerialLanesConfigurationRequest request)
        {
            var apiResponse = new GetSerialLanesConfigurationResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                apiResponse.LaneSettingsToSerialLanes(laneSettingsPipeline.GetSerialLanes());

                if (apiResponse.SerialLanes.Count == 0)
                {
                    apiResponse.AddWarning("Unable to retrieve any lane settings.");
                }
            }

            return apiResponse;
        }

        public GetSerialLaneResponse Get(GetSerialLaneRequest request)
        {
            var apiResponse = new GetSerialLaneResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                // Only the serial lane list is checked, so asking this endpoint for an IP lane ID
                // gives the not-found warning.
                if (!masterConfig.Lanes.SerialLanes.Exists(i => i.LaneId == request.LaneId))
                {
                    apiResponse.AddWarning($"Lane settings retrieval was unsuccessful. Lane with lane ID = {request.LaneId} doesn't exist.");
                    return apiResponse;
                }
                apiResponse.SetLaneResponseProperties(laneSettingsPipeline.GetLane(request));
            }

            return apiResponse;
        }

        public GetIpLaneResponse Get(GetIpLaneRequest request)
        {
            var apiResponse = new GetIpLaneResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                // Likewise limited to IP lanes; a serial lane ID gets the not-found warning here.
                if (!masterConfig.Lanes.IpLanes.Exists(i => i.LaneId == request.LaneId))
                {
                    apiResponse.AddWarning($"Lane settings retrieval was unsuccessful. Lane with lane ID = {request.LaneId} doesn't exist.");
                    return apiResponse;
                }
                apiResponse.SetLaneResponseProperties(laneSettingsPipeline.GetLane(request));
            }

            return apiResponse;
        }

        public CreateSerialLaneResponse Post(CreateSerialLaneRequest request)
        {
            var apiResponse = new CreateSerialLaneResponse(Request)
            {
                LaneCreated = false
            };

            using (new LoggingContext(request, apiResponse))
            {
                // The request is mapped to a lane setting before the existence check, so the
                // mapping runs even when the ID is already taken.
                var laneSetting = request.MapToLaneSetting();

                // Checking AllLanes keeps a serial lane from reusing an ID held by an IP lane, and
                // the IP handler below does the same in reverse.
                if (masterConfig.Lanes.AllLanes.Exists(i => i.LaneId == request.LaneId))
                {
                    apiResponse.AddWarning($"Lane settings creation was unsuccessful. Lane with lane ID = {request.LaneId} might already exist.");
                    return apiResponse;
                }
                // When Save reports success, the stored lane is read back through the pipeline, so
                // the response shows the saved settings rather than the request's values.
                if (laneSettingsPipeline.Save(request, laneSetting))
                {
                    apiResponse.LaneCreated = true;
                    apiResponse.SetLaneResponseProperties(laneSettingsPipeline.GetLane(request));
                }
            }

            return apiResponse;
        }

        public CreateIpLaneResponse Post(CreateIpLaneRequest request)
        {
            var apiResponse = new CreateIpLaneResponse(Request)
            {
                LaneCreated = false
            };

            using (new LoggingContext(request, apiResponse))
            {
                var laneSetting = request.MapToLaneSetting();

                if (masterConfig.Lanes.AllLanes.Exists(i => i.LaneId == request.LaneId))
                {
                    apiResponse.AddWarning($"Lane settings creation was unsuccessful. Lane with lane ID = {request.LaneId} might already exist.");
                    return apiResponse;
                }

                if (laneSettingsPipeline.Save(request, laneSetting))
                {
                    apiResponse.LaneCreated = true;
                    apiResponse.SetLaneResponseProperties(laneSettingsPipeline.GetLane(request));
                }
            }
            return apiResponse;
        }

        public async Task<UpdateSerialLaneResponse> Put(UpdateSerialLaneRequest request)
        {
            var containsError = false;
            // Field errors are gathered before the logging context opens. When any exist, the
            // errors go on the response, the HTTP status becomes 401 with InvalidFieldValues, and
            // nothing is saved.
            var errors = request.GetValidationErrors();
            var response = new UpdateSerialLaneResponse(Request)
            {
                LaneUpdated = false
            };

            if (errors.Count > 0)
            {
                response.Errors = errors;
                containsError = true;
                Response.StatusCode = 401;
                Response.StatusDescription = InvalidFieldValues;
            }

            using (new LoggingContext(request, response))
            {
                request.ThrowIfArgIsNull(nameof(request));
                // Read from the URL before the error check, so a non-numeric last segment throws
                // even when field errors were already found.
                var laneId = ExtractLaneIdFromUrl();

                if (!containsError)
                {
                    var laneSetting = request.MapToLaneSetting();

                    // The save is keyed by the URL's lane ID together with the request; the
                    // response's LaneId is then set from the request body.
                    response.LaneUpdated = laneSettingsPipeline.Save(new DistributedLaneIdentifier(laneId, request), laneSetting);
                    if (response.LaneUpdated)
                    {
                        response.SetLaneResponseProperties(laneSettingsPipeline.GetLane(request));
                        response.LaneId = request.LaneId;
                        // The pin pad reset runs only after a successful save and after the
                        // response has been filled from the stored lane.
                        await laneSettingsPipeline.ResetPinPadAsync(request, true);
                    }
                }
            }
            return response;
        }

        public async Task<UpdateIpLaneResponse> Put(UpdateIpLaneRequest request)
        {
            var containsError = false;
            var errors = request.GetValidationErrors();
            var response = new UpdateIpLaneResponse(Request)
            {
                LaneUpdated = false
            };

            if (errors.Count > 0)
            {
                response.Errors = errors;
                containsError = true;
                Response.StatusCode = 401;
                Response.StatusDescription = InvalidFieldValues;
            }

            using (new LoggingContext(request, response))
            {
                request.ThrowIfArgIsNull(nameof(request));

                if (!containsError)
                {
                    // Unlike the serial update, the lane ID is read from the URL only when the
                    // fields passed validation.
                    var laneId = ExtractLaneIdFromUrl();
                    var laneSetting = request.MapToLaneSetting();

                    response.LaneUpdated = laneSettingsPipeline.Save(new DistributedLaneIdentifier(laneId, request), laneSetting);
                    if (response.LaneUpdated)
                    {
                        response.SetLaneResponseProperties(laneSettingsPipeline.GetLane(request));
                        response.LaneId = request.LaneId;
                        await laneSettingsPipeline.ResetPinPadAsync(request, true);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Takes the last path segment and converts it, so "/lane/settings/7" gives 7. A segment
        /// that is not a number makes Convert.ToInt32 throw a FormatException, and one out of Int32
        /// range throws an OverflowException. Being virtual, a derived class can override how the
        /// ID is found.
        /// </summary>
        internal virtual int ExtractLaneIdFromUrl()
        {
            //URL will be in the format /lane/settings/{LaneId}
            var laneId = Convert.ToInt32(Request.RawUrl.Split('/').Last());
            return laneId;
        }
    }
}
