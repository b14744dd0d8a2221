namespace TriPos.Shared.Common
{
    /// <summary>
    /// Factory that will create an object of type <typeparam name="T"/>.
    /// </summary>
    public interface IFactory<T>
    {
        /// <summary>
        /// Each call is expected to return a fresh instance of T.
        /// </summary>
        T Create();
    }
}
