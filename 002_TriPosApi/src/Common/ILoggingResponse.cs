/*
 * Collects logs, warnings and errors for a response; the error description and code default to
 * empty.
 */
using System;

namespace TriPos.Api.Common
{
    public interface ILoggingResponse
    {
        void AddLog(string log);
        void AddWarning(string message);
        void AddError(Exception exception, string description = "", string errorCode = "");        
    }
}
