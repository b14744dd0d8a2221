/*
 * Holds the id of the button that raised a form event, along with a fixed table mapping button ids
 * to zero-based positions.
 */
using System.Collections.Generic;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public class XevtButtonResponseControlData : IXevtResponseControlData
    {
        public const int FormSelCancelledButtonId = 10;

        /// <summary>
        /// Ids 1 to 6 map to 0 to 5 and the cancel id 10 maps to 9; ids 7 to 9 have no entry.
        /// </summary>
        public static readonly Dictionary<int, int> FormSELButtonIdIndexMap = new Dictionary<int, int>
        {
            { 1, 0 },
            { 2, 1 },
            { 3, 2 },
            { 4, 3 },
            { 5, 4 },
            { 6, 5 },
            { 10, 9 },
        };

        public int ButtonControlId { get; }

        public XevtButtonResponseControlData(int eventOccurredControlId)
        {
            ButtonControlId = eventOccurredControlId;
        }
    }
}
