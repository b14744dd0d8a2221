/*
 * Per-lane store setting holding the transaction amount limit, which starts at 10 when a new
 * instance is created.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
	[DataContract(Name = "store")]
	[Description(@"Store setting for each lane")]
	public class LaneStore
	{
        /// <summary>
        /// Marked required, yet the initializer gives a value of 10 to any instance built without
        /// one.
        /// </summary>
        [DataMember(Name = "transactionAmountLimit", IsRequired = true)]
        [Description(@"When storing, triPOS will decline any transaction greater than this amount.")]
		[Parameters(Max = "10", DefaultParam = "")]
		public decimal TransactionAmountLimit
		{ get; set; } = 10;
	}
}
