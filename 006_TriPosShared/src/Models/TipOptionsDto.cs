 
namespace TriPos.Shared.Models
{
   /// <summary>
   /// Tip prompt settings. TipSelections is one string split on CRLF, not a list.
   /// </summary>
   public class TipOptionsDto
    {
        /// <summary>
        /// Indicates whether the consumer can tip
        /// </summary>
        public bool IsTipAllowed { get; set; }
        /// <summary>
        /// Tip selections to be displayed in a carriage return / line feed (CRLF) delimited text string.
        /// </summary>
        public string TipSelections { get; set; }
        /// <summary>
        /// Indicates whether to provide the tip response before the amount response.
        /// </summary>
        public bool Prompt { get; set; }
    }
}
