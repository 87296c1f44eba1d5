/*
 * Stores extended roles in a networked behaviour on the mods' shared carrier, and maps each role
 * to a display made of a translation key, a colour, a wolf-team flag and ally visibility. The
 * static constructor registers that behaviour with the hub and hooks round start to clear it. It
 * also hooks every player's Update to write the local player's role text and colour.
 */
using System;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

namespace LycansMods.Shared;

/// <summary>
/// Roles by player index, set on the server and cleared at each round start before the mods' steps.
/// </summary>
public static class ExtendedRoles
{
    internal const int MaxPlayers = 16;

    private static readonly Dictionary<ExtendedRole, (string Key, Color Color, bool WolfTeam, Func<bool> SeesAllies)> Displays = new();

    static ExtendedRoles()
    {
        ModNetworkHub.Register<ExtendedRolesState>();
        GameStateRules.OnRoundStartServer(int.MinValue, "ExtendedRoles", () =>
        {
            var state = State;
            // Before the carrier exists, State is null and nothing is cleared.
            if (state != null) for (var i = 0; i < MaxPlayers; i++) state[i] = 0;
        });
        On.PlayerController.Update += (orig, self) =>
        {
            orig(self);
            // Because this runs after orig, it overrides the game's role text every frame. Roles
            // without a display leave the game's text alone.
            if (self != PlayerController.Local || !Displays.TryGetValue(Get(self), out var display)) return;
            var ui = GameManager.Instance.gameUI;
            ui.RoleText = Translations.Get(display.Key);
            ui.RoleColor = display.Color;
            if (!display.SeesAllies()) return;
            var allies = new List<string>();
            // The ally list leaves out the viewer and includes both game wolves and holders of
            // wolf-team displays.
            PlayerRegistry.ForEach(p => { if (p != self && IsWolfTeam(p)) allies.Add(p.PlayerData.Username); });
            ui.RoleText += "\n" + string.Join(", ", allies);
        };
    }

    private static ExtendedRolesState State => ModNetworkHub.Carrier?.GetComponent<ExtendedRolesState>();

    public static void RegisterDisplay(ExtendedRole role, string key, Color color, bool wolfTeam, Func<bool> seesAllies)
        => Displays[role] = (key, color, wolfTeam, seesAllies);

    public static ExtendedRole Get(PlayerController player)
    {
        var stored = State?[player.Index] ?? 0;
        // A stored 0 falls back to the game role cast to ExtendedRole; a stored 3 gives extended
        // role 2.
        return stored > 0 ? (ExtendedRole)(stored - 1) : (ExtendedRole)player.Role;
    }

    public static void Set(int index, ExtendedRole role) => State[index] = (int)role + 1;

    public static bool IsWolfTeam(PlayerController player)
        => player.Role == PlayerController.PlayerRole.Wolf || Displays.TryGetValue(Get(player), out var display) && display.WolfTeam;
}

/// <summary>
/// One weaved word per player index: the role plus one, or 0 for the game role.
/// </summary>
[NetworkBehaviourWeaved(ExtendedRoles.MaxPlayers)]
internal sealed class ExtendedRolesState : NetworkBehaviour
{
    public unsafe int this[int index]
    {
        get => NetworkedWeaving.GetInt(Ptr, index);
        set => NetworkedWeaving.SetInt(Ptr, index, value);
    }
}
