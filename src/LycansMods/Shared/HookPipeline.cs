using System;
using System.Collections.Generic;

namespace LycansMods.Shared;

/// <summary>
/// Steps per game method, kept in the AppDomain with BCL types only, for every mod's assembly.
/// "cancel" in a call's data stops the Before steps and skips the game's method.
/// </summary>
public static class HookPipeline
{
    public static readonly object True = true;
    public static readonly object False = false;

    public static object Box(bool value) => value ? True : False;

    public static bool IsCancelled(IDictionary<string, object> data)
        => data.TryGetValue("cancel", out var cancel) && (bool)cancel;

    /// <summary>
    /// Steps run lowest priority first, equal priorities in registration order.
    /// </summary>
    public static void Register(string method, int priority, string owner, HookPhase phase, Action<IDictionary<string, object>> step)
    {
        var steps = Steps(method);
        steps.Insert(steps.FindLastIndex(s => s.Priority <= priority) + 1, (priority, owner, (int)phase, step));
    }

    public static void RunBefore(string method, IDictionary<string, object> data)
    {
        foreach (var s in Steps(method).ToArray())
        {
            if (s.Phase != (int)HookPhase.Before) continue;
            s.Step(data);
            if (IsCancelled(data)) return;
        }
    }

    public static void RunAfter(string method, IDictionary<string, object> data)
    {
        foreach (var s in Steps(method).ToArray())
            if (s.Phase == (int)HookPhase.After) s.Step(data);
    }

    /// <summary>
    /// Once per AppDomain, even when several assemblies carry the caller.
    /// </summary>
    internal static void Once(string name, Action install)
    {
        if (AppDomain.CurrentDomain.GetData("lycans.mods.once1." + name) != null) return;
        AppDomain.CurrentDomain.SetData("lycans.mods.once1." + name, true);
        install();
    }

    internal static T Kept<T>(string key) where T : class, new()
    {
        if (AppDomain.CurrentDomain.GetData(key) is T kept) return kept;
        var created = new T();
        AppDomain.CurrentDomain.SetData(key, created);
        return created;
    }

    private static List<(int Priority, string Owner, int Phase, Action<IDictionary<string, object>> Step)> Steps(string method)
        => Kept<List<(int Priority, string Owner, int Phase, Action<IDictionary<string, object>> Step)>>("lycans.mods.hooks1." + method);
}
