namespace TriPos.Pipeline.Common
{
    public class RejectOfflineApprovalFeatureFlag
    {
        public RejectOfflineApprovalFeatureFlag(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; }
    }
}
