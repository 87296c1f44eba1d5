/*
 * Runs mod steps before the game's Move, starting from the speed the game passed. Steps read and
 * rewrite Speed in the shared data, and the hook hands the final speed to the game unless a step
 * cancelled.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared;

public sealed class MovementContext
{
    private readonly IDictionary<string, object> _data;

    internal MovementContext(IDictionary<string, object> data) => _data = data;

    public PlayerController Player => (PlayerController)_data["player"];

    /// <summary>
    /// Holds the game's wolf multiplier already.
    /// </summary>
    public float Speed
    {
        get => (float)_data["speed"];
        set => _data["speed"] = value;
    }
}

public static class MovementRules
{
    public const string Method = "PlayerController.Move";

    public static void Before(int priority, string owner, Action<MovementContext> step)
    {
        HookPipeline.Once(Method, () => On.PlayerController.Move += (orig, self, speed) =>
        {
            var data = new Dictionary<string, object> { ["player"] = self, ["speed"] = speed };
            HookPipeline.RunBefore(Method, data);
            // For example, a step that halves Speed turns a passed 6 into 3 for the game's Move.
            if (!HookPipeline.IsCancelled(data)) orig(self, (float)data["speed"]);
        });
        HookPipeline.Register(Method, priority, owner, HookPhase.Before, data => step(new MovementContext(data)));
    }
}
