 
/*
 * Request to show a line item, subtotal, tax and total, all passed as text.
 */
namespace TriPos.Shared.Models
{
    public class ScrollingDisplayRequestDto : RequestBaseDto
    {
        public string LineItem { get; set; }
        public string Subtotal { get; set; }
        public string Tax { get; set; }
        public string Total { get; set; }
    }
}
