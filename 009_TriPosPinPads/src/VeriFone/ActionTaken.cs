/*
 * Records how a card was presented: swiped, tapped, inserted or unknown.
 */
namespace TriPos.PinPads.VeriFone
{
    public enum ActionTaken
    {
        Unkown,
        Swiped,
        Tapped,
        Inserted
    }
}
