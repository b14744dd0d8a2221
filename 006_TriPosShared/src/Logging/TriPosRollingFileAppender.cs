using log4net.Appender;
using log4net.Core;
using Newtonsoft.Json;

namespace TriPos.Shared.Logging
{
    public class TriPosRollingFileAppender : RollingFileAppender
    {
        /// <summary>
        /// Same "loggingMessage" rule as TriPosConsoleAppender; keep the two in step.
        /// </summary>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Check to see if the message object was a LoggingObject. If so, this has some special serialization rules
            // associated with the MessageObject property. If not, just use normal serialization.

            var props = loggingEvent.Properties;

            if (loggingEvent.MessageObject is LoggingObject)
                props["loggingMessage"] = (loggingEvent.MessageObject as LoggingObject).MessageObject as string ??
                                          JsonConvert.SerializeObject((loggingEvent.MessageObject as LoggingObject).MessageObject);

            else
                props["loggingMessage"] =
                    loggingEvent.MessageObject as string ?? JsonConvert.SerializeObject(loggingEvent.MessageObject);

            base.Append(loggingEvent);
        }
    }
}
