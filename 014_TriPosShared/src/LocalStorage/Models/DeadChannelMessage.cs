/*
 * Extends ChannelMessage with one extra text field; save validation is inherited unchanged.
 */
namespace TriPos.Shared.LocalStorage.Models
{
    /// <seealso cref="TriPos.Shared.LocalStorage.Models.ChannelMessage" />
    public class DeadChannelMessage : ChannelMessage
    {
        /// <summary>
        /// No constructor sets this, so it starts null, and IsValidForSave never checks it.
        /// </summary>
        public string Obituary { get; set; }
    }
}
