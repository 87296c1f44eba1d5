/*
 * Lets mods decide whether a player can move. Each step maps the player to Allow, Deny or
 * NoOpinion, and the single CanMove hook runs the steps before asking the game.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared;

public static class CanMoveRules
{
    public const string Method = "PlayerController.CanMove";

    /// <summary>
    /// The first step with an opinion decides; with none, the game's answer stands.
    /// </summary>
    public static void Decide(int priority, string owner, Func<PlayerController, CanMoveDecision> step)
    {
        HookPipeline.Once(Method, () => On.PlayerController.CanMove += (orig, self) =>
        {
            var data = new Dictionary<string, object> { ["player"] = self };
            HookPipeline.RunBefore(Method, data);
            return HookPipeline.IsCancelled(data) ? (bool)data["allow"] : orig(self);
        });
        HookPipeline.Register(Method, priority, owner, HookPhase.Before, data =>
        {
            var decision = step((PlayerController)data["player"]);
            // Deny stores allow false and cancel true, so the hook returns false without calling
            // the game. NoOpinion stores cancel false, and the game answers.
            data["allow"] = HookPipeline.Box(decision == CanMoveDecision.Allow);
            data["cancel"] = HookPipeline.Box(decision != CanMoveDecision.NoOpinion);
        });
    }
}
