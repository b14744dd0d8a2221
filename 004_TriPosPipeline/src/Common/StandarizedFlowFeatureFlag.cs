namespace TriPos.Pipeline.Common
{
    public class StandarizedFlowFeatureFlag
    {
        public StandarizedFlowFeatureFlag(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; }
    }
}
