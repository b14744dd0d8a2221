/*
 * Holds a value that can be assigned exactly once; reading before the first assignment, or
 * assigning a second time, throws InvalidOperationException, while ValueOrDefault and ToString
 * read without that check.
 */
using System;

namespace TriPos.Shared.Generic
{
    public sealed class WriteOnce<T>
    {
        private T _value;
        private bool _hasValue;

        public T Value
        {
            get
            {
                if (!this._hasValue)
                {
                    throw new InvalidOperationException(typeof(T).Name + " value not set");
                }

                return _value;
            }
            set
            {
                if (this._hasValue)
                {
                    throw new InvalidOperationException(typeof(T).Name + " value already set");
                }
                _value = value;
                _hasValue = true;
            }
        }

        /// <summary>
        /// Skips the set check, so before assignment it returns default(T).
        /// </summary>
        public T ValueOrDefault => _value;

        /// <summary>
        /// Goes through Value, so converting an unset instance throws.
        /// </summary>
        public static implicit operator T(WriteOnce<T> writeOnce) => writeOnce.Value;

        
        public override string ToString()
        {
            return _hasValue
                ? Convert.ToString(_value)
                : "";
        }
    }
}
