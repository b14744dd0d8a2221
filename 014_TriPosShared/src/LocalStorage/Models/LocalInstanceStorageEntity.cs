using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Messaging;

namespace TriPos.Shared.LocalStorage.Models
{
    /// <seealso cref="TriPos.Shared.Messaging.IInstanceDataMessage" />
    public class LocalInstanceStorageEntity : LocalStorageEntity, IInstanceDataMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalInstanceStorageEntity"/> class.
        /// </summary>
        public LocalInstanceStorageEntity()
        {
            // Empty defaults avoid nulls, but they still fail validation until both fields are
            // filled.
            TriPosType = string.Empty;
            InstanceAsJson = string.Empty;
        }

        /// <summary>
        /// Gets or sets the type of the instance.
        /// </summary>
        /// <value>The type of the instance.</value>
        public string TriPosType { get; set; }

        /// <summary>
        /// Gets or sets the instance as json.
        /// </summary>
        /// <value>The instance as json.</value>
        public string InstanceAsJson { get; set; }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public override bool IsValidForSave()
        {
            // All three rules must hold; any whitespace-only string fails.
            return base.IsValidForSave() && IsTriPosTypeValid() && IsInstanceAsJsonValid();
        }

        /// <summary>
        /// Determines whether [is instance as json valid].
        /// </summary>
        /// <returns><c>true</c> if [is instance as json valid]; otherwise, <c>false</c>.</returns>
        private bool IsInstanceAsJsonValid()
        {
            return !string.IsNullOrWhiteSpace(InstanceAsJson);
        }

        /// <summary>
        /// Determines whether [is instance type valid].
        /// </summary>
        /// <returns><c>true</c> if [is instance type valid]; otherwise, <c>false</c>.</returns>
        private bool IsTriPosTypeValid()
        {
            return !string.IsNullOrWhiteSpace(TriPosType);
        }

        /// <summary>
        /// Gets the errors causing invalid save state.
        /// </summary>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        public override IEnumerable<string> GetErrorsCausingInvalidSaveState()
        {
            // Base errors come first, then JSON, then type; the order differs from the order of
            // the checks in IsValidForSave.
            var baseResult = base.GetErrorsCausingInvalidSaveState().ToList();

            if (!IsInstanceAsJsonValid())
            {
                baseResult.Add("InstanceAsJson can not be null or empty");
            }

            if (!IsTriPosTypeValid())
            {
                baseResult.Add("TriPosType can not be null or empty");
            }

            return baseResult;
        }
    }
}
