/*
 * Holds tip settings: whether tips are allowed, the selections as one string and whether to
 * prompt.
 */
namespace TriPos.Shared.Models
{
    public class TipOptionsDto
    {
        public bool IsTipAllowed { get; set; }
        public string TipSelections { get; set; }
        public bool Prompt { get; set; }
    }
}
