/*
 * Lodging details sent with a transaction, holding only the stay length in days.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
	[DataContract(Name = "lodging")]
	public class Lodging
	{
        /// <summary>
        /// Holds at most two digits.
        /// </summary>
        [DataMember(Name = "duration", IsRequired = false)]
        [Description(@"The number of hotel stay days. Set to 1 for no show.")]
		[Parameters(Max = "2", DefaultParam = "")]
		public int Duration { get; set; }
	}
}
