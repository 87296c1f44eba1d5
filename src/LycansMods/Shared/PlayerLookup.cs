/*
 * Finds a player by index with a full registry scan, returning the last match or null. Also plays
 * a named animator state on a player.
 */
using UnityEngine;

namespace LycansMods.Shared;

public static class PlayerLookup
{
    public static PlayerController ByIndex(int index)
    {
        PlayerController found = null;
        PlayerRegistry.ForEach(p => { if (p.Index == index) found = p; });
        return found;
    }
}

public static class CustomAnimations
{
    public static void Play(PlayerController player, string state) => player.GetComponent<Animator>()?.Play(state);
}
