/*
 * Event data carrying one SendReceiveException, kept in a readonly field and exposed only through
 * a getter.
 */
using System;

namespace TriPos.Hosts.Express
{
    public class ExpressErrorEventArgs : EventArgs
    {
        private readonly SendReceiveException exception;

        public ExpressErrorEventArgs(SendReceiveException exception)
        {
            this.exception = exception;
        }

        public SendReceiveException Exception
        {
            get { return exception; }
        }
    }
}
