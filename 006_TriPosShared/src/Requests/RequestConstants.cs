/*
 * Gathers shared string constants, mostly short key names such as requestId and action, plus a
 * placeholder text for values that cannot be shown.
 */
namespace TriPos.Shared.Requests
{
    using System;

    public class RequestConstants
    {
        #region Constants

        public const string RequestDto = "requestDto";

        public const string RequestId = "requestId";

        public const string Action = "action";

		public const string Forward = "forward";

		public const string Store = "store";

		public const string Partial = "partial";

		public const string RequestIdToForward = "requestIdToForward";

		public const string DataUnavailable = "<data unavailable>";

        #endregion
    }
}
