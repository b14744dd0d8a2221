namespace TriPos.Shared.Common
{
    /// <summary>
    /// Covariant in T, so a clone typed as a derived class can be used where a base type is
    /// expected.
    /// </summary>
    public interface ICloneShallow<out T>
    {
        /// <summary>
        /// Performs a shallow copy of an object.
        /// </summary>
        T CloneShallow();
    }
}
