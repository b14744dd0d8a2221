namespace TriPos.Shared.Requests
{
    /// <summary>
    /// The report of one Express host connectivity check; an explicit cast to bool gives whether
    /// the host was reachable.
    /// </summary>
    public class ExpressHostConnectivityVerificationResult
    {
        private readonly bool isConnected;

        public ExpressHostConnectivityVerificationResult(bool isConnected)
        {
            this.isConnected = isConnected;
        }

        public static explicit operator bool(ExpressHostConnectivityVerificationResult result)
        {
            return result.isConnected;
        }
    }
}
