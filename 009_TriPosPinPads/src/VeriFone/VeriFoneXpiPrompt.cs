/*
 * Prompt subtypes that carry display text; the first also adds input echo and a timeout.
 */
namespace TriPos.PinPads.VeriFone
{
    using Common;

    public class VeriFoneXpiPrompt : Prompt
    {
        public string Text { get; set; }
        public bool EchoInput { get; set; }
        public int Timeout { get; set; }
    }

    public class VeriFoneCXpiPromptWithText : Prompt
    {
        public string Text { get; set; }
    }
}
