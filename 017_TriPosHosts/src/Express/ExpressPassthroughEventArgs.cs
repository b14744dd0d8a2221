/*
 * Event data carrying a raw response string, kept in a readonly field and exposed only through a
 * getter.
 */
using System;

namespace TriPos.Hosts.Express
{
    public class ExpressPassthroughEventArgs : EventArgs
    {
        private readonly string response;

        public ExpressPassthroughEventArgs(string response)
        {
            this.response = response;
        }

        public string Response
        {
            get { return response; }
        }
    }
}
