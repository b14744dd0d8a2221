/*
 * Holds the host credentials and terminal identifier as four settable strings for one host setup.
 */
namespace TriPos.Shared.Configuration
{
    public interface IHostConfig
    {
        string  AcceptorId      { get; set; }
        string  AccountId       { get; set; }
        string  AccountToken    { get; set; }
        string  TerminalId      { get; set; }
    }
}
