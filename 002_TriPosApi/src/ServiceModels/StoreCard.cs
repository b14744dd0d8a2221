/*
 * Identifies a stored card by an ID and password, each limited to 32 characters and serialized
 * under capitalized member names.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
	[DataContract(Name = "storeCard")]
	public class StoreCard
	{
	    [DataMember(Name = "Id")]
	    [Description(@"The ID of a StoreCard.")]
		[Parameters(Max = "32", DefaultParam = "")]
		public string Id { get; set; }
        [DataMember(Name = "Password")]
        [Description(@"The password of StoreCard.")]
		[Parameters(Max = "32", DefaultParam = "")]
		public string Password { get; set; }
	}
}
