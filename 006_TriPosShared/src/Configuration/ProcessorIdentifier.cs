/*
 * Declares an empty class with no members in the configuration namespace.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Configuration
{
    public   class ProcessorIdentifier
    {
    }
}
