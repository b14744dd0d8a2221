/*
 * Extends IAppHost with its plugin list and a factory that turns an origins string into a
 * CorsFeature.
 */
using ServiceStack;
using ServiceStack.Web;
using System.Collections.Generic;

namespace TriPos.Api.Services
{
    public interface ICorsAppHost : IAppHost
    {
        IList<IPlugin> ServiceStackPlugins { get; }

        CorsFeature CreateCorsFeature(string origins);
    }
}
