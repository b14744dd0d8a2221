/*
 * Builds the S04 command that sets the signature capture box. It writes four zero-padded
 * coordinates and then a clear flag, with no separators between them. Validate requires all four
 * coordinates, because a null one would be omitted and shift the fixed-width layout.
 */
using System;
using System.Text;

using TriPos.PinPads.Common;

using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class GetSigCapBoxAreaRequest : RequestBase
    {
        private const string Command = "S04";

        public bool ShouldClearArea { get; set; } = true;
        public int? StartX { get; set; }
        public int? StartY { get; set; }
        public int? EndX { get; set; }
        public int? EndY { get; set; }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);
            // Each coordinate is padded to three digits. StartX 5 gives 005, and a value above 999
            // widens its field beyond three digits.
            builder.Append(StartX == null ? null : StartX.Value.ToString("000"));
            builder.Append(StartY == null ? null : StartY.Value.ToString("000"));
            builder.Append(EndX == null ? null : EndX.Value.ToString("000"));
            builder.Append(EndY == null ? null : EndY.Value.ToString("000"));
            // Convert.ToInt32 turns the bool into 1 or 0. With the default true, coordinates 0, 0,
            // 100, 50 give S040000001000501.
            builder.Append(Convert.ToInt32(ShouldClearArea));
            return builder.ToASCIIBytes();
        }

        public override bool Validate()
        {
            return StartX != null && StartY != null &&
                   EndX != null && EndY != null;
        }
    }
}
