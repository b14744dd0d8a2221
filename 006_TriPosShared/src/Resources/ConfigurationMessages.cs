namespace TriPos.Shared.Resources
{
    /// <summary>
    /// Strings of the configuration errors.
    /// </summary>
    public static class ConfigurationMessages
    {
        public const string CouldNotFindRequestLane = "Could not find the configuration of the requested lane {0}.";
    }
}
