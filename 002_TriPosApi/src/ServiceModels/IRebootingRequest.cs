namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Marks a request that reboots the PIN pad of its lane.
    /// </summary>
    public interface IRebootingRequest
    {
    }
}
