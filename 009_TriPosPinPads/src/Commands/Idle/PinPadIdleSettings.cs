namespace TriPos.PinPads.Commands.Idle
{
    /// <summary>
    /// Pin pad idle settings.
    /// </summary>
    public class PinPadIdleSettings
    {
        /// <summary>
        /// Idle string.
        /// </summary>
        public string IdlePrompt { get; set; }

        /// <summary>
        /// Idle image.
        /// </summary>
        public string IdleImage { get; set; }

        /// <summary>
        /// Image extension.
        /// </summary>
        public string IdleImageExtension { get; set; }

        /// <summary>
        /// Flag indicating whether or not the idle is enabled. True indicates that the idle image/string will be displayed.
        /// </summary>
        public bool IsCustomIdleEnabled { get; set; }
        /// <summary>
        /// Returns a new instance on every call, so changes made by one caller never leak into
        /// another. All fields are null or false.
        /// </summary>
        public static PinPadIdleSettings Default => new PinPadIdleSettings();
    }
}
