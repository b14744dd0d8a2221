namespace TriPos.Shared.Common
{
    /// <summary>
    /// Base class for a shallow cloned type.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the shallow copy.
    /// </typeparam>
    public abstract class CloneShallowBase<T> : ICloneShallow<T>
    {
        /// <summary />
        /// <returns>
        /// The shallow copy made by this CloneShallowBase.
        /// </returns>
        public virtual T CloneShallow()
        {
            // MemberwiseClone copies references, so reference fields are shared between the
            // original and the clone. The cast requires T to be the derived type itself.
            return (T)MemberwiseClone();
        }

        /// <summary />
        protected CloneShallowBase()
        {
        }
    }
}
