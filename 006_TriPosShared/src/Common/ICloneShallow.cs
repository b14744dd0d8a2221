namespace TriPos.Shared.Common
{
    /// <summary>
    /// Interface for clone shallow
    /// </summary>
    public interface ICloneShallow<out T>
    {
        /// <summary>
        /// Clone shallow
        /// </summary>
        /// <returns></returns>
        T CloneShallow();
    }
}
