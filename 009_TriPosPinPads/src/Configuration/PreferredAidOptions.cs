namespace TriPos.PinPads.Configuration
{
    /// <summary>
    /// The lane's preferredAid setting: 0 no preference, 1 prefer US common debit AID, 2 prefer
    /// global debit AID.
    /// </summary>
    public enum PreferredAIDOptions
    {
        None = 0,
        Debit = 1,
        GlobalDebit = 2
    }

    /// <summary>
    /// The preferredAid value that means no preferred AID host.
    /// </summary>
    public static class Host
    {
        public const int None = (int)PreferredAIDOptions.None;
    }
}
