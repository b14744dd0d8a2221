 
/*
 * Holds an id and password for a stored card.
 */
namespace TriPos.Shared.Models
{
    public class StoreCardDto
    {
        public string Id { get; set; }
        public string Password { get; set; }
    }
}
