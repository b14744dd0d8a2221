namespace TriPos.Shared.Models
{
    /// <summary>
    /// The host's token provider numbers, as set on CreateTokenRequestDto.TokenProvider.
    /// </summary>
    public static class TokenProvider
    {
        public const int Omni = 2;

        public const int Paymetric = 3;
    }
}
