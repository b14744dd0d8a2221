using System;
using System.Collections.Generic;

namespace TriPos.Shared.LocalStorage
{
    /// <summary>
    /// Marks a column whose value the store generates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property|AttributeTargets.Field)]
    public class AutoIncrementAttribute : Attribute { }

    /// <summary>
    /// Asks for an index on the marked member; Unique makes it a unique index.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Struct | AttributeTargets.Field)]
    public class IndexAttribute : Attribute
    {
        public Boolean Unique { get; set; }
        public Boolean Clustered { get; set; }
        public Boolean NonClustered { get; set; }

        public IndexAttribute() { }
        public IndexAttribute(Boolean unique) { this.Unique = unique; }
    }


    public abstract class LocalStorageEntity
    {
        protected LocalStorageEntity()
        {
            RequestId = Guid.Empty;
            // Set on construction so a new entity counts as just touched for cleanup.
            LastTouchedOnUtc = DateTime.UtcNow; //because it makes sense to see this entity just created when someone constructs it
        }
        
        #region System Columns
        /// <summary>
        /// Auto Generated Sequential Primary KeyIdentifier. Do not use this as a real
        /// KeyIdentifier in your domain code rather use it for auditing purposes. Use it only for
        /// internal database consumption.
        /// </summary>
        [AutoIncrement] 
        public int Id { get; set; }

        /// <summary>
        /// The request unique identifier
        /// </summary>
        [Index(Unique = true)]
        public Guid RequestId { get; set; }

        /// <summary>
        /// Keeps track of the DateTime that the record was touched for cleanup
        /// </summary>
        public DateTime LastTouchedOnUtc { get; set; }
        #endregion  System Columns

        
        public virtual Boolean IsValidForSave()
        {
            // Subclasses extend this with their own checks; keep GetErrorsCausingInvalidSaveState
            // matching.
            return IsValidRequestId();
        }

        private bool IsValidRequestId()
        {
            return RequestId != Guid.Empty;
        }

        /// <summary>
        /// Lists one message per failed check; an empty list should mean IsValidForSave is true.
        /// </summary>
        public virtual IEnumerable<string> GetErrorsCausingInvalidSaveState()
        {
            var errorMessages = new List<string>();
            if (!IsValidRequestId())
                errorMessages.Add("The RequestId must be a nonEmptyGuid");

            return errorMessages;
        }
    }
}
