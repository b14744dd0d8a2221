/*
 * Reports validation problems as a list of error messages.
 */
using System.Collections.Generic;

namespace TriPos.Api.Common
{
    public interface IValidatable
    {
        IList<string> GetValidationErrors();
    }
}
