// Stand-in for Photon Fusion: a runner is the host peer, with no transport; weaved words live at Ptr.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Fusion;

[AttributeUsage(AttributeTargets.Class)]
public class NetworkBehaviourWeavedAttribute : Attribute
{
    public NetworkBehaviourWeavedAttribute(int wordCount) => WordCount = wordCount;
    public int WordCount { get; }
}

public class NetworkedAttribute : Attribute { }

public class NetworkedWeavedAttribute : Attribute
{
    public NetworkedWeavedAttribute(int wordOffset, int wordCount) { }
}

public struct PlayerRef { public int PlayerId; }

public struct _16 { }

public struct NetworkString<TSize>
{
    private string _value;
    public static implicit operator NetworkString<TSize>(string value) => new NetworkString<TSize> { _value = value };
    public override string ToString() => _value;
}

public class NetworkRunner
{
    /// <summary>
    /// IsServer is a settable field that defaults to true, whereas Fusion's comes from the game
    /// mode.
    /// </summary>
    public bool IsServer = true;
    public PlayerRef LocalPlayer;

    /// <summary>
    /// This Spawn makes the passed GameObject itself the network object, whereas Fusion spawns a
    /// new instance of the prefab.
    /// </summary>
    public NetworkObject Spawn(GameObject obj, PlayerRef inputAuthority = default(PlayerRef))
    {
        var networkObject = obj.AddComponent<NetworkObject>();
        networkObject.Runner = this;
        networkObject.InputAuthority = inputAuthority;
        foreach (var behaviour in obj.GetComponents<NetworkBehaviour>()) behaviour.Spawned();
        return networkObject;
    }
}

public class NetworkObject : Behaviour
{
    public NetworkRunner Runner;
    public PlayerRef InputAuthority;
    public bool HasStateAuthority => Runner.IsServer;
    public bool HasInputAuthority => InputAuthority.PlayerId == Runner.LocalPlayer.PlayerId;
}

public abstract unsafe class NetworkBehaviour : MonoBehaviour
{
    protected NetworkBehaviour()
    {
        var words = GetType().GetCustomAttribute<NetworkBehaviourWeavedAttribute>()?.WordCount ?? 0;
        Ptr = (int*)GCHandle.Alloc(new int[words], GCHandleType.Pinned).AddrOfPinnedObject();
    }

    protected int* Ptr { get; }
    public NetworkObject Object => GetComponent<NetworkObject>();
    public NetworkRunner Runner => Object?.Runner;
    public virtual void Spawned() { }
}
