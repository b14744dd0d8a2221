/*
 * Runs the host as a console program: Init runs AppHost.Configure, Start listens on the configured
 * address, and the main thread then blocks until Ctrl+C. A failure in either step is logged and
 * returns exit code 1, and a normal stop returns 0.
 */
using System;
using System.Threading;
using TriPos.Shared.Logging;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// Starts the triPOS web service on server/listeningPort of triPOS.config and serves until Ctrl+C
    /// (or until the process is ended).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var stopped = new ManualResetEventSlim())
            using (var appHost = new AppHost())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    // Cancelling the break keeps the process alive, so Main can leave the using
                    // blocks and dispose the host, which cancels set-up and stops the timer.
                    e.Cancel = true;
                    stopped.Set();
                };

                try
                {
                    appHost.Init();
                    appHost.Start(appHost.ListeningUrl);
                }
                catch (Exception e)
                {
                    Log.Fatal("triPOS could not start.", e);
                    Console.Error.WriteLine("triPOS could not start: " + e);
                    return 1;
                }

                Console.WriteLine($"triPOS is listening on {appHost.ListeningUrl} (Ctrl+C stops it).");
                stopped.Wait();
                Console.WriteLine("triPOS is stopping.");
            }

            return 0;
        }
    }
}
