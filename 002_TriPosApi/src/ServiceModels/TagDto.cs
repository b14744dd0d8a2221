/*
 * Holds one key/value tag pair whose swagger parameter metadata declares a maximum of 10 for Key
 * and 64 for Value.
 */
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    public class TagDto
    {
        [Description("")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string Key { get; set; }

        [Description("")]
        [Parameters(Max = "64", DefaultParam = "")]
        public string Value { get; set; }
    }
}
