namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// IVisitor interface. Primarily defined so that visited types can provide a single concrete overload of AcceptVisitor
    /// for legibility of subscribers (e.g. so that they don't need to inherit multiple overloads of an IVisitor&lt;&gt;).
    /// </summary>
    public interface IVisitor<TVisitor>
    {
        /// <summary>
        /// Visited types expose one concrete AcceptVisitor, and GetVisitor returns the visitor they
        /// were given.
        /// </summary>
        void AcceptVisitor(TVisitor visitor);

        TVisitor GetVisitor();
    }
}
