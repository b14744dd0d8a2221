/*
 * Describes the request for a barcode scan on one lane's PIN pad. A GET to the barcode route
 * carries the lane ID in the path and every scanner setting as an optional query value.
 * IReturn<BarcodeResponse> ties the request to its response type for ServiceStack, and the class
 * also implements ILaneLockingRequest. Each setting is nullable, so a value the caller leaves out
 * stays null and can be told apart from an explicit false or zero.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The {laneId} route segment is bound to LaneId, and the other settings arrive in the query
    /// string, as their ApiMember attributes declare.
    /// </summary>
    [TriPosRoute("/v1/barcode/{laneId}", "GET", "barcode", Summary = "Initiates and retrieves the data from a barcode scan.", Notes = "Use the barcode endpoint to initiate and retrieve the data from a barcode scan of a capable PIN pad. See <a href='../help/kb/barcode.html'>barcode documentation</a> for more information.")]
    [DataContract(Name = "barcodeRequest")]
    public class BarcodeRequest : ApiRequest, IReturn<BarcodeResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Unlike the scanner settings below, this is a plain int, not nullable, and it is the only
        /// member marked required.
        /// </summary>
        [Description("The lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiMember(Name = "laneId", ParameterType = "path", IsRequired = true, DataType = "int", Description = "The lane ID.")]
        [swagger.Parameters(Max = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Null means the caller gave no aimer-light setting. The metadata documents the query
        /// value as a string, but it binds to bool?.
        /// </summary>
        [Description("Sets the Aimer LED lights on/off.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "aimerLightsOn", Description = "Sets the Aimer LED lights on/off.")]
        [DataMember(Name = "aimerLightsOn")]
        [swagger.Parameters(Max = "5")]
        public bool? AimerLightsOn { get; set; }

        /// <summary>
        /// Image and Lighting bind to nullable enums, so when they are absent they stay null and no
        /// mode is specified.
        /// </summary>
        [Description("Sets the Image Mode to 1D, 2D, etc.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "image", Description = "Sets the Image Mode to 1D, 2D, etc.")]
        [DataMember(Name = "image")]
        [swagger.Parameters(Max = "32")]
        public BarcodeImageMode? Image { get; set; }

        [Description("Sets the Lighting Mode to a shorter or longer exposure time.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "lighting", Description = "Sets the Lighting Mode to a shorter or longer exposure time.")]
        [DataMember(Name = "lighting")]
        [swagger.Parameters(Max = "32")]
        public BarcodeLightingMode? Lighting { get; set; }

        /// <summary>
        /// Message is a reference type, so it needs no nullable wrapper to signal that it is
        /// absent.
        /// </summary>
        [Description("The message to be displayed on the PIN pad screen.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "message", Description = "The message to be displayed on the PIN pad screen.")]
        [DataMember(Name = "message")]
        [swagger.Parameters(Max = "500")]
        public string Message { get; set; }

        [Description("Sets the Scan LED lights on/off.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "scanLightsOn", Description = "Sets the Scan LED lights on/off.")]
        [DataMember(Name = "scanLightsOn")]
        [swagger.Parameters(Max = "5")]
        public bool? ScanLightsOn { get; set; }

        /// <summary>
        /// Timeout is nullable and has no initializer, so an omitted timeout is null on this object
        /// whatever DefaultParam says.
        /// </summary>
        [Description("Sets the amount of time (in seconds) triPOS should wait to receive the barcode data.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "timeout", Description = "Sets the amount of time (in seconds) triPOS should wait to receive the barcode data")]
        [DataMember(Name = "timeout")]
        [swagger.Parameters(Max = "10", DefaultParam = "60000")]
        public int? Timeout { get; set; }

        /// <summary>
        /// UseTrigger follows the same three-state pattern of null, true or false.
        /// </summary>
        [Description("Sets the option to use the trigger to start a scan.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "useTrigger", Description = "Sets the option to use the trigger to start a scan.")]
        [DataMember(Name = "useTrigger")]
        [swagger.Parameters(Max = "5")]
        public bool? UseTrigger { get; set; }
    }
}
