// Stand-in for Service Fabric remoting (not served by any registry here): only the marker interface
// that a remoting service contract derives from. No remoting runs through it.
namespace Microsoft.ServiceFabric.Services.Remoting
{
    public interface IService
    {
    }
}
