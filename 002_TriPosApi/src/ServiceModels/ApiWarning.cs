using System.Runtime.Serialization;
using TriPos.SelfHostService.swagger;
using ServiceStack.DataAnnotations;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// A container representing warnings that are generated outside the typical execution of functional logic.
    /// </summary>
    [DataContract(Name = "warning")]
    public class ApiWarning
    {
        /// <summary>
        /// A parameterless constructor, needed for deserialization.
        /// </summary>
        public ApiWarning()
        {
        }

        /// <summary>
        /// The messages are stored as given, so null is allowed. Each message is documented up to
        /// 4096 characters.
        /// </summary>
        public ApiWarning(string userMessage, string developerMessage)
        {
            this.UserMessage = userMessage;
            this.DeveloperMessage = developerMessage;
        }

        /// <summary>
        /// A warning message targeted at the developer of the integrated business application.
        /// </summary>
        [DataMember(Name = "developerMessage")]
        [Description("A warning message targeted at the developer of the integrated business application.")]
        [Parameters(Max = "4096")]
        public string DeveloperMessage { get; set; }

        /// <summary>
        /// A warning message targeted at the end user of the integrated business application.
        /// </summary>
        [DataMember(Name = "userMessage")]
        [Description("A warning message targeted at the end user of the integrated business application.")]
        [Parameters(Max = "4096")]
        public string UserMessage { get; set; }
    }
}
