using System;
using TriPos.Shared.Messaging;

namespace TriPos.Shared.LocalStorage.Repositories
{
    /// <summary>
    /// Each entity can be found by an int id or by a request Guid.
    /// </summary>
    public interface IInstanceDataMessageRepository<TEntity> where TEntity : IInstanceDataMessage
    {
        /// <summary>
        /// Returns whether the save went through.
        /// </summary>
        bool    Save(TEntity entity);
        /// <summary>
        /// Returns a count, so 0 can mean nothing matched the id.
        /// </summary>
        int     Delete(int id);                     // For REST
        int     Delete(Guid requestId);             // For API Requests
        TEntity Read(int id);                       // For REST
        TEntity Read(Guid requestId);               // For API Requests
    }
}
