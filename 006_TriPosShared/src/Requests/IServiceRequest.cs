using System;

namespace TriPos.Shared.Requests
{
    /// <summary>
    /// Request for Service
    /// </summary>
    public interface IServiceRequest
    {
        /// <summary>
        /// Gets or sets the command id.
        /// This value is set when a calling client wishes to be notified when the issued command has been completed.
        /// The service will respond to the client via a service callback channel when the specified request completes.
        /// </summary>
        /// <value>
        /// The command identifier.
        /// </value>
        Guid CommandId { get; set; }

        /// <summary>
        /// Gets or sets the unique request identifier to associate with a given service request
        /// </summary>
        Guid RequestId { get; set; }
    }
}
