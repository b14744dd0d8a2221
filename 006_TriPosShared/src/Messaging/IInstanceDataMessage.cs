/*
 * Carries an instance serialized as JSON, together with its type name and the request Guid it
 * belongs to.
 */
using System;

namespace TriPos.Shared.Messaging
{
    public interface IInstanceDataMessage
    {
         Guid RequestId { get; }

         string TriPosType { get; }

         string InstanceAsJson { get; }
    }
}
