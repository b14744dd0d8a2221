namespace TriPos.PinPads.Common
{
    /// <summary>
    ///     Handles values that the user can configure.
    /// </summary>
    public class UserConfigurableTimeout
    {
        /// <summary>
        /// All values are in milliseconds.
        /// </summary>
        private const int UserInputTimeoutMax = 60000; // 60 seconds
        private const int UserInputTimeoutMin = 10000; // 10 seconds
        private const int CardReadTimeoutMax = 3600000; // 3600 seconds
        private const int CardReadTimeoutMin = 30000; // 30 seconds
        private const int UserInputTimeoutMaxForUnattendedDevice = 3600000; // 3600 seconds
        private const int UserInputTimeoutMinForUnattendedDevice = 10000; // 10 seconds

        /// <summary>
        /// Limits attended timeouts to the range 10 to 60 s and unattended ones to 10 to 3600 s.
        /// For example 5000 gives 10000 and 90000 attended gives 60000.
        /// </summary>
        public int GetInputTimeout(int timeout, bool isUnattended)
        {
            if (isUnattended)
            {
                if (timeout < UserInputTimeoutMinForUnattendedDevice)
                {
                    return UserInputTimeoutMinForUnattendedDevice;
                }

                return (timeout > UserInputTimeoutMaxForUnattendedDevice) ? UserInputTimeoutMaxForUnattendedDevice : timeout;
            }

            if (timeout < UserInputTimeoutMin)
            {
                return UserInputTimeoutMin;
            }

            return (timeout > UserInputTimeoutMax) ? UserInputTimeoutMax : timeout;
        }

        /// <summary>
        /// Zero takes the input timeout but no less than 30 s, and the input timeout has no upper
        /// limit here. Other values are limited to 30 to 3600 s. For example 0 with 20000 gives
        /// 30000.
        /// </summary>
        public int GetCardReadTimeout(int CardReadTimeout, int UserInputTimeout)
        {
            // If the card read timeout is not set then default to the user input timeout, but not below the card read minimum.
            if (CardReadTimeout == 0)
            {
                return UserInputTimeout > CardReadTimeoutMin ? UserInputTimeout : CardReadTimeoutMin;
            }
            if (CardReadTimeout < CardReadTimeoutMin)
            {
                return CardReadTimeoutMin;
            }
            return (CardReadTimeout > CardReadTimeoutMax) ? CardReadTimeoutMax : CardReadTimeout;
        }
    }
}
