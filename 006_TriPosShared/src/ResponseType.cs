using System;
using JsonConverter = Newtonsoft.Json.JsonConverterAttribute;
using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;

namespace TriPos.Shared
{
    /// <summary>
    /// Type of <see cref="Responses.IServiceResponse"/>
    /// </summary>
    [Serializable]
    public enum ResponseType
    {
        /// <summary>
        /// Request was successful
        /// </summary>
        Success,

        /// <summary>
        /// Error in communicating to TransHandler and/or PinPad.
        /// <br />
        /// (Result code of Failed or timeout query.)
        /// </summary>
        Error,

        /// <summary>
        /// Partial Success Status (if original request was a Batch request, an update request, an insert request,
        /// a delete request, etc, some success may also be required.)
        /// 
        /// Success Number Of Items, and Fail Number Of Items, will be populated correctly.
        /// </summary>
        PartialSuccess,

        /// <summary>
        /// Not Found Status
        /// </summary>
        NotFound,

        /// <summary>
        /// Common response type that doesn't fit any of the above descriptions
        /// </summary>
        Common,

        // They can have their own responsetype currently because they have their own
        // "Result" property of type TransHandlerResult, so without moving
        // everything, it doesn't really make sense

        /// <summary>
        /// Timeout Status Response Type for SCM
        /// </summary>
        Timeout,

        /// <summary>
        /// Failure Status Response Type for SCM
        /// </summary>
        Failure,

        /// <summary>
        /// The request was successful but the operation is invalid.
        /// <br />
        /// (Result code of Success and Error Message.)
        /// </summary>
        InvalidOperation
    }
}
