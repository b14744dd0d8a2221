/*
 * Contract for turning a service namespace key and a test mode into a base URL, with CERT as the
 * default mode.
 */
using TriPos.Shared.Models;
namespace TriPos.Hosts.Express.HostUrl
{
    public interface IHostUrlFactory
    {
        string GetHostUrl(string nameSpace, TestModeDto testModeDto = TestModeDto.CERT);
    }
}
