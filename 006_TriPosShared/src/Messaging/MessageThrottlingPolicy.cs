using System;

namespace TriPos.Shared.Messaging
{
    public class MessageThrottlingPolicy
    {
        public const int DefaultMilliSecInterval = 1000;

        private readonly double secondInterval;

        private readonly int millisecondInterval;

        /// <summary>
        /// Starts at 0 seconds, i.e. DateTime.MinValue, so the first call runs for any real current
        /// time.
        /// </summary>
        private double lastRun;

        /// <summary>
        /// Each access builds a new instance with its own lastRun. Keep the instance to throttle; a
        /// fresh one always runs.
        /// </summary>
        public static MessageThrottlingPolicy EverySecond => new MessageThrottlingPolicy(1,DefaultMilliSecInterval);

        public static MessageThrottlingPolicy Every45Seconds => new MessageThrottlingPolicy(45, DefaultMilliSecInterval);

        public static MessageThrottlingPolicy Every15Seconds => new MessageThrottlingPolicy(15, DefaultMilliSecInterval);

        public static MessageThrottlingPolicy EveryOtherSecond => new MessageThrottlingPolicy(2, DefaultMilliSecInterval);

        public static MessageThrottlingPolicy Every5Minutes => new MessageThrottlingPolicy(5 * 60, DefaultMilliSecInterval);

        /// <summary>
        /// Does not block the current thread but allows the event handler to controll consuming a heartbeat and consequently executing an action
        /// </summary>
        /// <param name="policySeconds">The amount of seconds corresponding to one beat that the policy enforces</param>
        /// <param name="millisecondInterval">Length of one interval unit in milliseconds</param>
        public MessageThrottlingPolicy(int policySeconds,int millisecondInterval)
        {            
            PolicySeconds = policySeconds;
            this.millisecondInterval = millisecondInterval;
            // With 1000 ms the unit is 1.0 s, so PolicySeconds 45 waits 45 s. With 500 ms, 45
            // units wait 22.5 s.
            secondInterval = TimeSpan.FromMilliseconds(this.millisecondInterval).TotalSeconds;
        }

        public int PolicySeconds { get; private set; }

        /// <summary>
        /// Takes DateTime.UtcNow timestamp and compares it to the last time the policy has been run. If that duration is what the policy defines it
        /// then the policy is ready to run. We allow no public means of setting lastRun so this is the only owner of that private field
        /// </summary>
        /// <returns></returns>
        public bool ReadyToRun()
        {
            return ReadyToRun(DateTime.UtcNow);
        }

        public bool ReadyToRun(DateTime now)
        {
            var currentTotalSeconds = (now - DateTime.MinValue).TotalSeconds;
            // Uses >=, so a call landing exactly on the interval boundary runs.
            var run = (currentTotalSeconds - lastRun >= PolicySeconds * secondInterval);

            if (run)
            {
                // If now moves backwards, the difference goes negative. Nothing runs until the
                // clock again passes lastRun plus the interval.
                lastRun = currentTotalSeconds;
            }

            return run;
        }
    }
}
