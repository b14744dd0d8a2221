/*
 * Gives derived classes a virtual CloneShallow that returns MemberwiseClone cast to T. Fields are
 * copied, but the objects they reference are shared.
 */
namespace TriPos.Shared.Common
{
    public abstract class CloneShallowBase<T> : ICloneShallow<T>
    {
        #region ICloneShallow<T> Members

        public virtual T CloneShallow()
        {
            return (T)MemberwiseClone();
        }

        #endregion
    }
}
