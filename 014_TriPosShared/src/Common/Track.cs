/*
 * An abstract base that keeps the raw track string, which derived parsers read as Data.
 */
namespace TriPos.Shared.Common
{
    public abstract class Track
    {
        protected Track(string data)
        {
            this.Data = data;
        }

        public string Data { get; protected set; }
    }
}
