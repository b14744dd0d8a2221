using Funq;
using TriPos.Api.Exceptions;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// The services' own error responses: exceptions thrown by a service, and those thrown outside one (binding, filters).
    /// </summary>
    public partial class AppHost
    {
        partial void ConfigureExceptionHandlers(Container container)
        {
            ServiceExceptionHandlers.Add(ServiceExceptionHandlerInvoker.CreateWithDefaultServiceExceptionHandlers().InvokeHandler);
            UncaughtExceptionHandlers.Add(UncaughtExceptionHandlerInvoker.CreateWithDefaultUncaughtExceptionHandlers().InvokeHandler);
        }
    }
}
