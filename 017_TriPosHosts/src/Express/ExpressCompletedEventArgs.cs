/*
 * Event data pairing a System.Type with an Express Response. Both are set at construction and
 * read-only afterwards.
 */
using System;

namespace TriPos.Hosts.Express
{
    public class ExpressCompletedEventArgs : EventArgs
    {
        public ExpressCompletedEventArgs(Type type, Response response)
        {
            Type = type;
            Response = response;
        }

        public Response Response { get; private set; }

        public Type Type { get; private set; }
    }
}
