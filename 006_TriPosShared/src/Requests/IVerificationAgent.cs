/*
 * Runs a verification that returns a report of the covariant type, and exposes an express host
 * URL.
 */
namespace TriPos.Shared.Requests
{
    public interface IVerificationAgent<out TVerficationReport>
    {
        TVerficationReport Verify();

        string ExpressHostUrl { get; }
    }
}
