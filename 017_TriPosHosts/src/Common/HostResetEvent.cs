/*
 * Manual-reset wait handle that carries the arguments it was signalled with, so a woken waiter can
 * tell a host completion from a host error.
 */
using System;
using System.Threading;
using TriPos.Hosts.Events;

namespace TriPos.Hosts.Common
{
    public class HostResetEvent : EventWaitHandle
    {
        public HostResetEvent()
            : base(false, EventResetMode.ManualReset)
        {
        }

        public EventArgs HostEventArgs { get; private set; }

        public bool IsCompleted
        {
            get { return HostEventArgs is HostCompletedEventArgs; }
        }

        public bool IsError
        {
            get { return HostEventArgs is HostErrorEventArgs; }
        }

        public bool Set(EventArgs hostEventArgs)
        {
            // Stored before signalling so any waiter woken by Set sees these arguments.
            HostEventArgs = hostEventArgs;
            return base.Set();

        }
    }
}
