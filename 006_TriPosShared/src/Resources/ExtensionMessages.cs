namespace TriPos.Shared.Resources
{
    /// <summary>
    /// Strings of the argument errors thrown by the extension methods.
    /// </summary>
    public static class ExtensionMessages
    {
        public const string StartIndexOutOfBounds = "The start index is outside the bounds of the data.";

        public const string LengthLessThanZero = "The length is less than zero.";

        public const string StartIndexPlusLengthOutOfBounds = "The start index plus the length is outside the bounds of the data.";
    }
}
