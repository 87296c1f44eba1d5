/*
 * Gathers NetworkBehaviour types from every mod into one list. After GameManager spawns, the
 * server builds a GameObject holding one component of each type, spawns it, and stores the
 * NetworkObject in AppDomain data as Carrier.
 */
using System;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

namespace LycansMods.Shared;

/// <summary>
/// The server spawns one carrier holding every mod's registered NetworkBehaviours when the game spawns.
/// </summary>
public static class ModNetworkHub
{
    private const string CarrierKey = "lycans.mods.hub.carrier1";

    public static NetworkObject Carrier => AppDomain.CurrentDomain.GetData(CarrierKey) as NetworkObject;

    public static void Register<T>() where T : NetworkBehaviour
    {
        var types = HookPipeline.Kept<List<Type>>("lycans.mods.hub.types1");
        // Duplicates are skipped. A type registered after the spawn is not added to the carrier
        // that already exists.
        if (!types.Contains(typeof(T))) types.Add(typeof(T));
        HookPipeline.Once(CarrierKey, () => On.GameManager.Spawned += (orig, self) =>
        {
            orig(self);
            if (!self.Runner.IsServer) return;
            var carrier = new GameObject("ModNetworkHub");
            foreach (var type in types) carrier.AddComponent(type);
            AppDomain.CurrentDomain.SetData(CarrierKey, self.Runner.Spawn(carrier));
        });
    }
}

public static unsafe class NetworkedWeaving
{
    /// <summary>
    /// Offsets count ints, not bytes. GetBool treats any nonzero word as true.
    /// </summary>
    public static int GetInt(int* ptr, int offset) => ptr[offset];
    public static void SetInt(int* ptr, int offset, int value) => ptr[offset] = value;
    public static bool GetBool(int* ptr, int offset) => ptr[offset] != 0;
    public static void SetBool(int* ptr, int offset, bool value) => ptr[offset] = value ? 1 : 0;
}
