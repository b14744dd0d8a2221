/*
 * Carries the outcome of a barcode scan back to the caller: the lane that scanned, the read data
 * as Base64 text, the result and the symbology. The constructor passes the incoming IRequest on to
 * ApiResponse.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System;
using System.Runtime.Serialization;
using TriPos.Shared.Common;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "getBarcodeResponse")]
    public class BarcodeResponse : ApiResponse
    {
        public BarcodeResponse(IRequest webRequest) : base(webRequest)
        {
            // The serialized Type tag is "barcodeResponse", even though the data contract name is
            // "getBarcodeResponse".
            Type = "barcodeResponse";
        }

        [Description("The lane ID.")]
        [DataMember(Name = "laneId")]
        [swagger.Parameters(Max = "")]
        public int LaneId { get; set; }

        [DataMember(Name = "readData")]
        [Description("The data read by a barcode scan in Base64.")]
        [swagger.Parameters(Max = "2000")]
        public string ReadData { get; set; }

        /// <summary>
        /// Result and Symbology are non-nullable enums, so each holds its enum default until it is
        /// set.
        /// </summary>
        [DataMember(Name = "result")]
        [Description("The result of the barcode scan.")]
        [swagger.Parameters(Max = "32")]
        public BarcodeReadResult Result { get; set; }

        [DataMember(Name = "symbology")]
        [Description("The symbology of the barcode read.")]
        [swagger.Parameters(Max = "")]
        public BarcodeSymbology Symbology { get; set; }
    }
}
