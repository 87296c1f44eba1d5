/*
 * Maps action names to handlers that take an actor, a target index and an extra value. Register
 * replaces any handler already stored under that name.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared;

public static class ActionRequests
{
    private static Dictionary<string, Action<PlayerController, int, int>> Handlers
        => HookPipeline.Kept<Dictionary<string, Action<PlayerController, int, int>>>("lycans.mods.actions1");

    public static void Register(string action, Action<PlayerController, int, int> handler) => Handlers[action] = handler;

    public static bool ShouldSendFrom(PlayerController player) => player.Object.HasInputAuthority;

    public static void Request(string action, PlayerController actor, int targetIndex, int extra = 0)
    {
        // Peers without state authority do nothing. An unregistered name throws
        // KeyNotFoundException.
        if (actor.Object.HasStateAuthority) Handlers[action](actor, targetIndex, extra);
    }
}
