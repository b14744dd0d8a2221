/*
 * Picks one of six fixed card-data commands to match the tracks set in TrackDataOptions. The
 * command is sent as bare ASCII with no fields. The default asks for all three tracks.
 */
using System.Text;
using TriPos.PinPads.Common;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class GetCardDataRequest : RequestBase
    {
        private const string CommandTrack1 = "Q11";
        private const string CommandTrack2 = "Q12";
        private const string CommandTrack12 = "Q13";
        private const string CommandTrack123 = "Q14";
        private const string CommandTrack13 = "Q15";
        private const string CommandTrack23 = "Q16";

        public CardTrackData TrackDataOptions { get; set; } = CardTrackData.Track1 | CardTrackData.Track2 | CardTrackData.Track3;

        public override byte[] CreateRequest()
        {
            // The switch matches the exact flag combination. For example, Track1|Track2 yields
            // Q13, while Track1|Track2|Track3 yields Q14.
            switch (TrackDataOptions)
            {
                case CardTrackData.Track1:
                    return Encoding.ASCII.GetBytes(CommandTrack1);

                case CardTrackData.Track2:
                    return Encoding.ASCII.GetBytes(CommandTrack2);

                case CardTrackData.Track1 | CardTrackData.Track2:
                    return Encoding.ASCII.GetBytes(CommandTrack12);

                case CardTrackData.Track2 | CardTrackData.Track3:
                    return Encoding.ASCII.GetBytes(CommandTrack23);

                case CardTrackData.Track1 | CardTrackData.Track3:
                    return Encoding.ASCII.GetBytes(CommandTrack13);

                case CardTrackData.Track1 | CardTrackData.Track2 | CardTrackData.Track3:
                    return Encoding.ASCII.GetBytes(CommandTrack123);

                // Any other value falls back to the all-tracks command Q14. This includes no
                // tracks at all and Track3 alone.
                default:
                    return Encoding.ASCII.GetBytes(CommandTrack123);
            }
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
