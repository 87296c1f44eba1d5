/*
 * Runs mod steps after the game's SetState. One hook records the previous state, the next state
 * and whether this runner is the server, lets the game change state, and then runs the after-steps
 * with that data.
 */
using System;
using System.Collections.Generic;
using static GameState.EGameState;

namespace LycansMods.Shared;

public sealed class GameStateContext
{
    private readonly IDictionary<string, object> _data;

    internal GameStateContext(IDictionary<string, object> data) => _data = data;

    public bool IsServer => (bool)_data["server"];
}

public static class GameStateRules
{
    public const string Method = "GameState.SetState";

    public static void AfterEnter(GameState.EGameState state, int priority, string owner, Action<GameStateContext> step)
        => Register(priority, owner, data => { if ((GameState.EGameState)data["next"] == state) step(new GameStateContext(data)); });

    /// <summary>
    /// A round starts when the game goes from Lobby to Play, roles dealt.
    /// </summary>
    public static void OnRoundStartServer(int priority, string owner, Action step)
    {
        Register(priority, owner, data =>
        {
            if ((bool)data["server"] && (GameState.EGameState)data["previous"] == Lobby && (GameState.EGameState)data["next"] == Play) step();
        });
    }

    private static void Register(int priority, string owner, Action<IDictionary<string, object>> step)
    {
        HookPipeline.Once(Method, () => On.GameState.SetState += (orig, self, next) =>
        {
            // Previous is read before the game's SetState runs, so it is the state being left.
            var data = new Dictionary<string, object> { ["previous"] = self.Current, ["next"] = next, ["server"] = self.Runner.IsServer };
            orig(self, next);
            HookPipeline.RunAfter(Method, data);
        });
        HookPipeline.Register(Method, priority, owner, HookPhase.After, step);
    }
}
