/*
 * Host credentials and ids for a terminal, all held as settable strings, AccountId included.
 */
namespace TriPos.Shared.Configuration
{
    public interface IHostConfig
    {
        string AcceptorId { get; set; }
        string AccountId { get; set; }
        string AccountToken { get; set; }
        string TerminalId { get; set; }
    }
}
