namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// SequenceNumberResponse.
    /// </summary>
    public class SequenceNumberResponse
    {
        /// <summary>
        /// Gets or sets the sequence number.
        /// </summary>
        /// <value>The sequence number.</value>
        public int SequenceNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [more blocks].
        /// </summary>
        /// <value><c>true</c> if [more blocks]; otherwise, <c>false</c>.</value>
        public bool MoreBlocks { get; set; }
    }
}
