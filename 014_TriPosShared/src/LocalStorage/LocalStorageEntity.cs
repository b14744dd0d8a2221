using System;
using System.Collections.Generic;
using ServiceStack.DataAnnotations;

namespace TriPos.Shared.LocalStorage
{
    /// <summary>
    /// Base for stored records: an auto-increment key, a unique RequestId, and save validation that
    /// subclasses add to.
    /// </summary>
    public abstract class LocalStorageEntity
    {
        protected LocalStorageEntity()
        {
            // Starts empty, so a record fails IsValidForSave until a real id is given.
            RequestId = Guid.Empty;
            LastTouchedOnUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the request identifier.
        /// </summary>
        /// <value>The request identifier.</value>
        [Index(Unique = true)]
        public Guid RequestId { get; set; }

        /// <summary>
        /// Set to the UTC time at construction and updated by
        /// ChannelMessage.IncrementRetryAndTouch.
        /// </summary>
        public DateTime LastTouchedOnUtc { get; set; }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public virtual bool IsValidForSave()
        {
            return IsValidRequestId();
        }

        private bool IsValidRequestId()
        {
            return RequestId != Guid.Empty;
        }

        /// <summary>
        /// Gets the errors causing invalid save state.
        /// </summary>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        public virtual IEnumerable<string> GetErrorsCausingInvalidSaveState()
        {
            var errors = new List<string>();
            // This must match IsValidForSave, so each rule has an error text.
            if (!IsValidRequestId())
            {
                errors.Add("The RequestId must be a nonEmptyGuid");
            }
            return errors;
        }
    }
}
