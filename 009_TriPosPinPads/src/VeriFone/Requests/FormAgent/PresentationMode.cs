/*
 * Presentation modes sent by ShowFormRequest as their numbers 0 to 2.
 */
namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public enum PresentationMode
    {
        Normal = 0,

        Modal = 1,

        NonOverlapping = 2
    }
}
