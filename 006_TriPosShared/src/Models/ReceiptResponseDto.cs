using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Result of a receipt print request for one lane.
    /// </summary>
    public class ReceiptResponseDto
    {
        /// <summary>
        /// Parameterless constructor, deliberately left useless
        /// </summary>
        public ReceiptResponseDto()
        {
        }

        /// <summary>
        /// Creates a response for the given lane and print result
        /// </summary>
        public ReceiptResponseDto(int laneId, PrintResult printResult = PrintResult.PrintSuccess)
        {
            // LaneId can only be set here, so it cannot change after the response is built.
            LaneId = laneId;
            // Defaults to PrintSuccess when the caller does not give a result.
            PrintResult = printResult;
        }

        /// <summary>
        /// Lane number where our Receipt was printed
        /// </summary>
        public int LaneId { get; private set; }

        /// <summary>
        /// Print result
        /// </summary>
        public PrintResult PrintResult { get; set; }

    }

}
