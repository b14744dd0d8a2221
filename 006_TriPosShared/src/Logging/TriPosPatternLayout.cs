/*
 * Pattern layout whose header is the assembly banner, rebuilt each time Header is read.
 */
using log4net.Layout;

namespace TriPos.Shared.Logging
{
    public class TriPosPatternLayout : PatternLayout
    {
        public override string Header => TriPosAssemblyInformation.GetAssemblyInformation();
    }
}
