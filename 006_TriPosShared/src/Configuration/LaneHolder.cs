/*
 * Keeps the lanes read from XML in two lists, serial and IP, and answers lookups by lane id across
 * both. In a cloud environment every id is treated as present, and lanes are built from the one
 * stored under id -1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Configuration
{
    public class LaneHolder
    {
        private const int DEFAULTCLOUDLANECONFIGID = -1;

        public LaneHolder()
        {
            IpLanes = new List<LaneConfig>();
            SerialLanes = new List<LaneConfig>();
        }

        public List<LaneConfig> AllLanes
        {
            get
            {
                // A new list is built on each access. Union drops only entries that are the same
                // object, and serial lanes come first, so Find returns the serial lane when both
                // lists hold the same id.
                return SerialLanes.Union(IpLanes).ToList();
            }
        }

        [XmlElement("serialLane")]
        public List<LaneConfig> SerialLanes { get; set; }

        [XmlElement("ipLane")]
        public List<LaneConfig> IpLanes { get; set; }


        public bool LaneExists(int laneId)
        {
            // lane config not stored on disk in Cloud environment. Always return true.
            if (EnvironmentUtility.IsCloud())
            {
                return true;
            }

            return AllLanes.Any(l => l.LaneId == laneId);
        }

        public LaneConfig GetLane(int laneId)
        {
            if (EnvironmentUtility.IsCloud())
            {
                var returnLane = new LaneConfig();
                // A lane with id -1 must be present, or the property reads below throw. The
                // returned lane shares its PinPad, Host and Store objects with that template,
                // while Transaction stays the new default.
                var cloudLane = AllLanes.Find(l => l.LaneId == DEFAULTCLOUDLANECONFIGID);
                returnLane.LaneId = laneId;
                returnLane.PinPad = cloudLane.PinPad;
                returnLane.Description = cloudLane.Description;
                returnLane.Host = cloudLane.Host;
                returnLane.Store = cloudLane.Store;
                return returnLane;
            }
            // Returns null when no lane has the id.
            return AllLanes.Find(l => l.LaneId == laneId);
        }
    }
}
