/*
 * Declares an internal class with no members except an empty constructor.
 */
namespace TriPos.Shared.Configuration
{
    internal class CloudMode
    {
        public CloudMode()
        {
        }
    }
}
