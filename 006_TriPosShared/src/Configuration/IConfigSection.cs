namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Marks a class as one section of the configuration.
    /// </summary>
    public interface IConfigSection
    {
    }
}
