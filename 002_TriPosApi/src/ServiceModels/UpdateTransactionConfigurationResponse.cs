/*
 * Reply to a transaction-configuration update: it carries whether the settings were stored, and
 * its links point back at the same configuration resource for reading or updating again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "updateTransactionConfigurationResponse")]
    public class UpdateTransactionConfigurationResponse : BaseTransactionConfigurationResponse
    {
        public UpdateTransactionConfigurationResponse(IRequest webRequest) : base(webRequest)
        {
            // This value matches the DataContract name above, so the serialized body names its own
            // kind.
            this.Type = "updateTransactionConfigurationResponse";
        }

        /// <summary>
        /// Serialized as transactionUpdated rather than under the property name. As a plain bool it
        /// is false until something sets it.
        /// </summary>
        [DataMember(Name = "transactionUpdated")]
        [Description("True is transaction settings were updated successfully and false otherwise.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool TransactionSettingsUpdated { get; set; }

        /// <summary>
        /// Returns a list of all the actions that are available from the state of the this response instance.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // A new list is built on each call. Both links use the WebRequest given to the
            // constructor and are the same get and put pair whatever TransactionSettingsUpdated
            // holds.
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationTransactionGet.Link, this.WebRequest),
                ApiLink.Create(ApiLink.ConfigurationTransactionPut.Link, this.WebRequest)
            };
        }
    }
}
