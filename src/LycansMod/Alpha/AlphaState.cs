/*
 * Holds the Alpha role's settings and round counters as eight networked slots woven into the
 * Fusion object. Each slot holds one int or bool at the offset given in its attribute. The
 * state-authority peer writes the config-derived fields every frame and the counters at round
 * start. Every peer reads them to decide kills, speed and name display.
 */
using Fusion;
using LycansMods.Shared;

namespace LycansMod.Alpha
{
    [NetworkBehaviourWeaved(8)]
    public sealed class AlphaState : NetworkBehaviour
    {
        /// <summary>
        /// Kills still available this round: reset from the configured count at round start and
        /// lowered by one per discreet kill.
        /// </summary>
        [Networked, NetworkedWeaved(0, 1)] public unsafe int Remaining { get => NetworkedWeaving.GetInt(Ptr, 0); set => NetworkedWeaving.SetInt(Ptr, 0, value); }
        [Networked, NetworkedWeaved(1, 1)] public unsafe int Count { get => NetworkedWeaving.GetInt(Ptr, 1); set => NetworkedWeaving.SetInt(Ptr, 1, value); }
        [Networked, NetworkedWeaved(2, 1)] public unsafe bool Unlocked { get => NetworkedWeaving.GetBool(Ptr, 2); set => NetworkedWeaving.SetBool(Ptr, 2, value); }
        [Networked, NetworkedWeaved(3, 1)] public unsafe int SpeedIncrease { get => NetworkedWeaving.GetInt(Ptr, 3); set => NetworkedWeaving.SetInt(Ptr, 3, value); }
        [Networked, NetworkedWeaved(4, 1)] public unsafe int TrapSpeedReduce { get => NetworkedWeaving.GetInt(Ptr, 4); set => NetworkedWeaving.SetInt(Ptr, 4, value); }
        [Networked, NetworkedWeaved(5, 1)] public unsafe bool CanMoveWhileTrapped { get => NetworkedWeaving.GetBool(Ptr, 5); set => NetworkedWeaving.SetBool(Ptr, 5, value); }
        [Networked, NetworkedWeaved(6, 1)] public unsafe bool WolvesInfos { get => NetworkedWeaving.GetBool(Ptr, 6); set => NetworkedWeaving.SetBool(Ptr, 6, value); }
        [Networked, NetworkedWeaved(7, 1)] public unsafe bool Enabled { get => NetworkedWeaving.GetBool(Ptr, 7); set => NetworkedWeaving.SetBool(Ptr, 7, value); }
    }
}
