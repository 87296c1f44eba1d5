// Stand-in for MonoMod HookGen's On.* hooks: the last added runs first, reaching the one before through orig.
using System;
using System.Linq;
using System.Linq.Expressions;
using Fusion;
using UnityEngine;
using Player = global::PlayerController;

namespace On;

public delegate void Hook<T>(Action<T> orig, T self);
public delegate void Hook<T, A>(Action<T, A> orig, T self, A a);
public delegate void Hook<T, A, B>(Action<T, A, B> orig, T self, A a, B b);
public delegate R HookFunc<T, R>(Func<T, R> orig, T self);
public delegate void SoundHook(Action<NetworkRunner, NetworkString<_16>, Vector3, float, float> orig,
    NetworkRunner runner, NetworkString<_16> sound, Vector3 position, float range, float volume);

public static class GameManager
{
    public static Hook<global::GameManager> Spawned;
    public static SoundHook Rpc_BroadcastFollowSound;
}

public static class GameState
{
    public static Hook<global::GameState, global::GameState.EGameState> SetState;
}

public static class PlayerController
{
    public static Hook<Player> Update;
    public static Hook<Player, Player> Interact;
    public static Hook<Player, Player, bool> UpdateTargetPrompt;
    public static Hook<Player, float> Move;
    public static HookFunc<Player, bool> CanMove;
}

internal static class Chain
{
    // Each hook becomes a delegate of body's type that calls it with the chain so far as orig.
    internal static T Wrap<T>(Delegate hooks, T body) where T : Delegate
    {
        foreach (var hook in hooks?.GetInvocationList() ?? new Delegate[0])
        {
            var args = typeof(T).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            body = Expression.Lambda<T>(Expression.Invoke(Expression.Constant(hook), args.Prepend<Expression>(Expression.Constant(body))), args).Compile();
        }
        return body;
    }
}
