/*
 * Holds a store card identifier with its password.
 */
namespace TriPos.Shared.Models
{
    public class StoreCardDto
    {
        public string Id { get; set; }
        public string Password { get; set; }
    }
}
