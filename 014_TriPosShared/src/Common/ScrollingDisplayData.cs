/*
 * Carries one scrolling-display update: line item, subtotal, tax and total text, a direction and
 * an optional insert index.
 */
namespace TriPos.Shared.Common
{
    public class ScrollingDisplayData
    {
        public string LineItem { get; set; }
        public string SubTotal { get; set; }
        public string Tax { get; set; }
        public string Total { get; set; }
        public ScrollingDirection Direction { get; set; }
        public int? InsertIndex { get; set; }
    }
}
