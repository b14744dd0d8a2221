namespace TriPos.Shared.Common
{
    /// <summary>
    /// Names of the host methods a route runs (the route attributes take them by nameof).
    /// </summary>
    public enum ServiceMethods
    {
        TokenCreate,
        TokenCreateWithTransId
    }
}
