/*
 * Puts mod steps in front of the game's Interact. The hook builds data holding the player and the
 * target, runs the before-steps, and calls the game only when no step marked the interaction
 * handled.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared;

public sealed class InteractContext
{
    private readonly IDictionary<string, object> _data;

    internal InteractContext(IDictionary<string, object> data) => _data = data;

    public PlayerController Player => (PlayerController)_data["player"];
    public PlayerController TargetPlayer => (PlayerController)_data["target"];

    /// <summary>
    /// Handled reads and writes the cancel flag in the hook's own dictionary, so setting it true
    /// skips the game's Interact for this call.
    /// </summary>
    public bool Handled
    {
        get => HookPipeline.IsCancelled(_data);
        set => _data["cancel"] = HookPipeline.Box(value);
    }
}

public static class InteractRules
{
    public const string Method = "PlayerController.Interact";

    public static void Before(int priority, string owner, Action<InteractContext> step)
    {
        HookPipeline.Once(Method, () => On.PlayerController.Interact += (orig, self, target) =>
        {
            var data = new Dictionary<string, object> { ["player"] = self, ["target"] = target };
            HookPipeline.RunBefore(Method, data);
            if (!HookPipeline.IsCancelled(data)) orig(self, target);
        });
        HookPipeline.Register(Method, priority, owner, HookPhase.Before, data => step(new InteractContext(data)));
    }
}
