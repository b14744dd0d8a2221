namespace TriPos.PinPads.Ingenico
{
    /// <summary>
    /// The update text item type of the Ingenico pinpad.
    /// </summary>
    public class UpdateTextItem
    {
        /// <summary>
        /// Kind of screen control an update-text entry targets.
        /// </summary>
        internal enum ControlType
        {
            TextField,

            Button,

            Image,
        }

        internal ControlType Type { get; set; }

        internal string Id { get; set; }

        internal string Text { get; set; }
    }
}
