/*
 * Extends ServiceStack's route attribute so that a route also carries a Relation string, set
 * through the constructor, and a settable ExpressMethods string.
 */
using ServiceStack;

using RouteAttribute = ServiceStack.RouteAttribute;

namespace TriPos.Api.Common
{
    public class TriPosRouteAttribute : RouteAttribute
    {
        public TriPosRouteAttribute(string path, string verbs, string relation) : base(path, verbs)
        {
            Relation = relation;
        }

        public string ExpressMethods { get; set; }
        public string Relation { get; set; }
    }
}
