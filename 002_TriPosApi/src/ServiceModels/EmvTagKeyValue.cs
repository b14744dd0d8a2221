/*
 * Holds one EMV tag as a key/value string pair under the emvTagKeyValue contract.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
	[DataContract(Name = "emvTagKeyValue")]
	public class EmvTagKeyValue
	{
        /// <summary>
        /// Without a Name, the member keeps its property name.
        /// </summary>
        [DataMember]
        [Description(@"")]
		[Parameters(Max = "10", DefaultParam = "")]
		public string Key { get; set; }
        [DataMember]
        [Description(@"")]
		[Parameters(Max = "64", DefaultParam = "")]
		public string Value { get; set; }
	}
}
