/*
 * Void reply adding card logo, terminal id and account number to the base fields.
 */
namespace TriPos.Shared.Models
{
    public class VoidResponseDto : BaseResponseDto
    {
        public string CardLogo { get; set; }
        public string TerminalId { get; set; }
        public string AccountNumber { get; set; }
    }
}
