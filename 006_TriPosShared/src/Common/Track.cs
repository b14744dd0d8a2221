/*
 * Abstract holder of card data text, set at construction and changeable only by subclasses.
 */
namespace TriPos.Shared.Common
{
    public abstract class Track
    {
        protected Track(string data)
        {
            Data = data;
        }

        /// <summary>
        /// Card data.
        /// </summary>
        public string Data { get; protected set; }
    }
}
