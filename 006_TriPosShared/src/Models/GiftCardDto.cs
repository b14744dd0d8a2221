/*
 * Holds up to three alternate card numbers for a gift card.
 */
namespace TriPos.Shared.Models
{
    public class GiftCardDto
    {
        public string AlternateCardNumber1 { get; set; }
        public string AlternateCardNumber2 { get; set; }
        public string AlternateCardNumber3 { get; set; }
    }
}
