/*
 * Reads a request id from the incoming headers and normalizes it to hyphenated Guid form. It
 * echoes the id in the tp-request-id response header, stores it on the DTO, and rejects it if it
 * matches any recently seen id. Recent ids live in a static per-lane dictionary shared by all
 * instances, holding up to 100 per lane. Requests without a lane are filed under lane 0.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.Web;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Api.Common
{
    public class RequestIdFilter
    {
        /// <summary>
        /// When a lane reaches 101 ids, its oldest is dropped, so an id older than 100 newer ones
        /// on its lane is accepted again.
        /// </summary>
        private const int numberToMemoryForDuplication = 100;

        private static readonly ConcurrentDictionary<int, LinkedList<Guid>> recentRequestIdsByLane =
            new ConcurrentDictionary<int, LinkedList<Guid>>();

        private static readonly object laneListsLock = new object();

        private readonly IHeaderRequestId headerRequestId;

        public RequestIdFilter(IHeaderRequestId headerRequestId)
        {
            this.headerRequestId = headerRequestId;
        }

        public void PopulateRequestId(IRequest webRequest, IResponse response, IRequestId dto)
        {
            // A missing header collection, response or DTO only logs a warning. No id is set and
            // no duplicate check runs.
            if (!RequestIdArgumentsAreValid(webRequest, response, dto))
            {
                return;
            }
            var receivedRequestId = ValidateRequestIdFormat(headerRequestId.GetRequestIdFromRequest(webRequest));
            // The header is added before the duplicate check, so a rejected duplicate still gets
            // its id echoed.
            PopulateRequestIdOnResponse(response, receivedRequestId);

            dto.RequestId = receivedRequestId;
            // DTOs that are not LaneRequest pass null and are tracked under lane 0.
            ValidateRequestId(receivedRequestId, (dto as LaneRequest)?.LaneId);
        }

        private bool RequestIdArgumentsAreValid(IRequest webRequest, IResponse response, IRequestId dto)
        {
            if (webRequest?.Headers == null)
            {
                Log.Warn("Invalid request encountered. Skipping request ID population.");
                return false;
            }
            if (response == null)
            {
                Log.Warn("Invalid response encountered. Skipping request ID population.");
                return false;
            }
            if (dto == null)
            {
                Log.Warn("Invalid dto encountered. Skipping request ID population.");
                return false;
            }
            return true;
        }

        private void PopulateRequestIdOnResponse(IResponse response, string requestId)
        {
            response.AddHeader("tp-request-id", requestId);
        }

        private string ValidateRequestIdFormat(string requestId)
        {
            headerRequestId.CheckNullOrEmptyRequestId(requestId);
            if (!requestId.IsGuid())
            {
                throw new InvalidRequestIdHeaderException(Shared.Resources.ExceptionMessages.InvalidRequestIdHeader, requestId);
            }
            // Format "D" gives lowercase hyphenated digits, so braced or uppercase input reaches
            // the header and the DTO in one form.
            return new Guid(requestId).ToString("D");
        }

        private void ValidateRequestId(string requestId, int? laneId)
        {
            // The check and the insert share one lock, so two requests with the same id cannot
            // both pass the check.
            lock (laneListsLock)
            {
                CheckIfRequestIdIsUnique(requestId);
                StackRequestId(requestId, laneId);
            }
        }

        private void CheckIfRequestIdIsUnique(string incomingRequestId)
        {
            // Every lane is searched, so reusing an id on a different lane is still a duplicate.
            if (recentRequestIdsByLane.Any(x => x.Value.Contains(Guid.Parse(incomingRequestId))))
            {
                throw new InvalidRequestIdHeaderException(Shared.Resources.ExceptionMessages.DuplicationRequestIdExceptionMessage, incomingRequestId);
            }
        }

        private void StackRequestId(string incomingRequestId, int? laneId)
        {
            laneId = laneId.HasValue ? laneId : 0;

            var requestIdListInLane = recentRequestIdsByLane.ContainsKey((int)laneId) ?
                recentRequestIdsByLane[(int)laneId] :
                new LinkedList<Guid>();

            // This re-enters the lock the caller already holds, which Monitor locks allow.
            lock (laneListsLock)
            {
                requestIdListInLane.AddFirst(Guid.Parse(incomingRequestId));
                if (requestIdListInLane.Count > numberToMemoryForDuplication)
                {
                    requestIdListInLane.RemoveLast();
                }
            }

            // The list is stored whether it is new or existing. For an existing lane, this
            // replaces the entry with the same object.
            recentRequestIdsByLane.AddOrUpdate(
                (int)laneId,
                requestIdListInLane,
                ((i, list) => requestIdListInLane));
        }
    }
}
