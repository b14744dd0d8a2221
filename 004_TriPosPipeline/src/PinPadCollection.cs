/*
 * Keeps one PIN pad per lane id and reconciles each freshly created pad against those already
 * held, matching first by transport connection and then by serial number. GetOrAdd either reuses
 * the held pad, replaces it, or moves a device from another lane, starting and stopping
 * connections along the way. Pads removed through TryRemove are remembered by serial number so
 * that a later Add of an unconfigured pad with that serial inherits its IsConfigured flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TriPos.PinPads;
using TriPos.PinPads.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline
{
    public class PinPadCollection : ConcurrentDictionary<int, IPinPad>
    {
        private readonly IPinPadFactory pinPadFactory;
        /// <summary>
        /// Keyed by serial number; entries are added by TryRemove and consumed by Add.
        /// </summary>
        private readonly ConcurrentDictionary<string, IPinPad> removedPinPads;

        public PinPadCollection(IPinPadFactory pinPadFactory)
        {
            this.pinPadFactory = pinPadFactory;
            this.removedPinPads = new ConcurrentDictionary<string, IPinPad>();
        }

        public IPinPad GetOrAdd(int laneId)
        {
            var identifier = new DistributedLaneIdentifier(laneId);

            // A new pad is always created, even when the held pad ends up being returned; in that
            // case the new one is never started or stored.
            var newPinPad = this.pinPadFactory.Create(identifier);

            if (this.Count > 0)
            {
                // Find a miscellaneous pin pad with the same connection
                var sameConnection = this.FirstOrDefault(x => x.Value.Transport.IsSameConnection(newPinPad.Transport));
                // FirstOrDefault yields the default pair (key 0, null value) when nothing matches,
                // so this comparison means a pad shares the connection.
                if (!sameConnection.Equals(default(KeyValuePair<int, IPinPad>)))
                {
                    if (laneId == sameConnection.Key)
                    {
                        return sameConnection.Value;
                    }
                    else
                    {
                        // Close miscellaneous pin pad
                        sameConnection.Value.StopConnection();
                    }
                }

                if (this.TryGetValue(laneId, out var pinPad))
                {
                    Log.Debug($"Existing PIN pad on lane:{laneId}");
                    // The old pad is stopped before the new pad starts its connection.
                    pinPad.StopConnection();

                    // Start connection with new PinPad
                    newPinPad.StartConnection();

                    // Check if found PinPad is the same as new PinPad
                    // This is not the case when lane uses a different PIN pad other than the default
                    if (newPinPad.SerialNumber == pinPad.SerialNumber)
                    {
                        // Equal serial numbers mean the same device, so the new pad replaces the
                        // entry for this lane and keeps its configured flag.
                        this.MoveExistingPinPad(laneId, newPinPad, laneId, pinPad);
                    }
                    else
                    {
                        // A different device: the old pad is restarted so that TryRemove can reset
                        // it, show "Lane Closed", stop it and remember it before the new pad is
                        // stored.
                        pinPad.StartConnection();
                        this.TryRemove(laneId);
                        this.Add(laneId, newPinPad);
                    }
                }
                else
                {
                    // Start new PinPad
                    newPinPad.StartConnection();

                    sameConnection = this.FirstOrDefault(x => x.Value.SerialNumber == newPinPad.SerialNumber);
                    if (!sameConnection.Equals(default(KeyValuePair<int, IPinPad>)))
                    {
                        Log.Debug($"Reassigning PIN pad to laneId:{laneId}");
                        // Example: lane 3 holds serial X and GetOrAdd(5) creates a pad with serial
                        // X; key 3 is removed and key 5 receives the new pad with lane 3's
                        // IsConfigured value.
                        this.MoveExistingPinPad(laneId, newPinPad, sameConnection.Key, sameConnection.Value);
                    }
                    else
                    {
                        this.Add(laneId, newPinPad);
                    }
                }
            }
            else
            {
                newPinPad.StartConnection();
                this.Add(laneId, newPinPad);
            }

            return newPinPad;
        }

        public bool TryRemove(int laneId)
        {
            if (base.TryRemove(laneId, out var pinpad))
            {
                Log.Debug($"Disconnecting PIN pad on lane:{laneId}");
                if (pinpad.IsConnected)
                {
                    pinpad.ResetPinPad();
                    // Blocks until the message has been shown.
                    pinpad.ShowPinPadMessageAsync("Lane Closed").GetAwaiter().GetResult();
                    pinpad.StopConnection();
                }

                try
                {
                    // TryAdd keeps the first pad remembered for a serial, and a null serial throws
                    // here; either way the lane removal still reports true.
                    this.removedPinPads.TryAdd(pinpad.SerialNumber, pinpad);
                }
                catch (Exception)
                {
                    // Unable to add disconnected pin pad to remove list
                    return true;
                }

                return true;
            }

            return false;
        }

        protected IPinPad Add(int laneId, IPinPad pinPad)
        {
            Log.Debug($"Creating and adding PIN pad with laneId:{laneId}");
            // Restores the flag only for an unconfigured pad with a serial, and removes the
            // remembered entry so it is used once.
            if (!pinPad.IsConfigured && !string.IsNullOrEmpty(pinPad.SerialNumber)
                                     && this.removedPinPads.TryGetValue(pinPad.SerialNumber, out var removed))
            {
                pinPad.IsConfigured = removed.IsConfigured;
                this.removedPinPads.TryRemove(removed.SerialNumber, out removed);
            }

            // If the lane is already occupied, the existing pad is returned and the passed pad is
            // not stored.
            return base.GetOrAdd(laneId, pinPad);
        }

        protected void MoveExistingPinPad(int newLaneId, IPinPad newPinPad, int existingLaneId, IPinPad existingPinPad)
        {
            // Update configured flag before removing
            newPinPad.IsConfigured = existingPinPad.IsConfigured;

            // Remove existing PIN pad
            this.TryRemove(existingLaneId, out existingPinPad);

            // Add PIN pad
            this.TryAdd(newLaneId, newPinPad);
        }
    }
}
