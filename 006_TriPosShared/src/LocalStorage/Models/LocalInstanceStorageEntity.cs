using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Messaging;

namespace TriPos.Shared.LocalStorage.Models
{
    public class LocalInstanceStorageEntity : LocalStorageEntity, IInstanceDataMessage
    {
        public LocalInstanceStorageEntity()
        {
            TriPosType = string.Empty;
            InstanceAsJson = string.Empty;
        }
        /// <summary>
        /// The REQUIRED AssemblyQualifiedName of the type the underlying json is (no assumptions should be made about since
        /// it could be a subclass inheritance chain).
        /// Use this propertey with <see cref="Type.GetType(string)"/>
        /// </summary>
        public String TriPosType { get; set; }

        /// <summary>
        /// The REQUIRED Json Representation of the Object, generally from a Serialization (use NewtonJsonSoft or OldSkoolJsonSerializer
        /// but with an intent to make it easy to swap out down the road. Begin pushing all Json into this abstraction!)
        /// </summary>
        public String InstanceAsJson { get; set; }

        public override bool IsValidForSave()
        {
            // Needs a non-empty RequestId and non-blank TriPosType and InstanceAsJson.
            return base.IsValidForSave() && IsTriPosTypeValid() && IsInstanceAsJsonValid();
        }

        private bool IsInstanceAsJsonValid()
        {
            return !string.IsNullOrWhiteSpace(InstanceAsJson);
        }

        private bool IsTriPosTypeValid()
        {
            return !string.IsNullOrWhiteSpace(TriPosType);
        }

        public override IEnumerable<string> GetErrorsCausingInvalidSaveState()
        {
            var errorMessages = base.GetErrorsCausingInvalidSaveState().ToList();

            if (!IsInstanceAsJsonValid())
                errorMessages.Add("InstanceAsJson can not be null or empty");

            if (!IsTriPosTypeValid())
                errorMessages.Add("TriPosType can not be null or empty");

            return errorMessages;
        }
    }
}
