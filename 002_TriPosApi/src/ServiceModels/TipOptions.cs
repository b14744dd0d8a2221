/*
 * Optional tip settings carried by a sale request: a comma-separated list of selections, the kind
 * of tip entry, and the extra choice offered alongside the selections.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "tipOptions")]
    public class TipOptions
    {
        [DataMember(Name = "tipSelections", IsRequired = false)]
        [Description("CSV tip amount selections.")]
        [Parameters(Max = "64")]
        public string TipSelections { get; set; }

        /// <summary>
        /// Type and OtherOption are plain strings; the TipType and TipOtherOption enums only drive
        /// the documented allowable values, and this class does not check the text against them.
        /// </summary>
        [DataMember(Name = "type", IsRequired = false)]
        [Description("Type of tip entry: Amount selection, Percentage selection, or Prompt for custom value entry. Note: The Prompt value overrides the otherOption and tipSelections, skipping directly to Tip Amount entry screen.")]
        [ApiAllowableValues("TipType", typeof(TipType))]
        [Parameters(Max = "10")]
        public string Type { get; set; }

        [DataMember(Name = "otherOption", IsRequired = false)]
        [Description("Other option to show to select tip.")]
        [ApiAllowableValues("TipOtherOption", typeof(TipOtherOption))]
        [Parameters(Max = "32")]
        public string OtherOption { get; set; }
    }
}
