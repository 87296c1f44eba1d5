/*
 * Lets mods replace the game's target prompt. The hook gives the before-steps the player, the
 * target and the in-range flag, and skips the game's own prompt when a step has claimed it.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared;

public sealed class PlayerTargetContext
{
    private readonly IDictionary<string, object> _data;

    internal PlayerTargetContext(IDictionary<string, object> data) => _data = data;

    public PlayerController Player => (PlayerController)_data["player"];
    public PlayerController Target => (PlayerController)_data["target"];
    /// <summary>
    /// InRange is the value the game passed; it is not recomputed here.
    /// </summary>
    public bool InRange => (bool)_data["inRange"];
}

public static class PlayerTargetRules
{
    public const string Method = "PlayerController.UpdateTargetPrompt";

    /// <summary>
    /// A step returns true once it has shown its prompt in place of the game's.
    /// </summary>
    public static void Offer(int priority, string owner, Func<PlayerTargetContext, bool> step)
    {
        HookPipeline.Once(Method, () => On.PlayerController.UpdateTargetPrompt += (orig, self, target, inRange) =>
        {
            var data = new Dictionary<string, object> { ["player"] = self, ["target"] = target, ["inRange"] = inRange };
            HookPipeline.RunBefore(Method, data);
            if (!HookPipeline.IsCancelled(data)) orig(self, target, inRange);
        });
        // The step's result becomes the cancel flag, so true skips the game's prompt and false
        // sets no cancel.
        HookPipeline.Register(Method, priority, owner, HookPhase.Before, data => data["cancel"] = HookPipeline.Box(step(new PlayerTargetContext(data))));
    }
}
