/*
 * Exposes a GET handler that logs an exception and then throws it, and a POST handler that returns
 * a fixed message string without throwing.
 */
using System;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Logging;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class ExceptionTestService : TriPosService
    {
        public object Get(ExceptionRequest request)
        {
            var ex = new Exception("General exception thrown for testing Service Exception Request");
            Log.Error(ex, request);
            throw ex;
        }

        public object Post(object request)
        {
            var blahblah = "Exception was not thrown as expected";
            return blahblah;
        }
    }
}
