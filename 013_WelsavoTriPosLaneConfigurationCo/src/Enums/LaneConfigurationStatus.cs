namespace Welsavo.TriPos.LaneConfiguration.Contracts.Enums
{
    /// <summary>
    /// Denotes the current status of a lane configuration
    /// </summary>
    public enum  LaneConfigurationStatus
    {
        /// <summary>The configuration is created.</summary>
        Created = 1,
        /// <summary>The configuration is successfully created.</summary>
        Success =2,
        /// <summary>The configuration has errors.</summary>
        Error =3,
        /// <summary>The configuration is deleted.</summary>
        Deleted =4
    }
}
