/*
 * A Prompt that adds two prompt identifiers and a timeout value.
 */
namespace TriPos.PinPads.VeriFone
{
    using TriPos.PinPads.Common;

    public class VeriFoneCXpiGeneralPrompt : Prompt
    {
        public string PromptId1 { get; set; }

        public string PromptId2 { get; set; }

        public int Timeout { get; set; }
    }
}
