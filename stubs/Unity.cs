// Stand-in for the Unity engine: what the mod and the host call. No rendering, input or audio device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object { public string name; }

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour
{
    internal void Send(string message) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class Transform : Component { public Vector3 position; }

public class GameObject : Object
{
    public static readonly List<GameObject> All = new();
    private readonly List<Component> _components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        All.Add(this);
    }

    public Transform transform { get; }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

    public Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        // Only Awake is sent once the component is attached, whereas Unity also calls OnEnable for
        // an enabled component on an active object.
        _components.Add(component);
        (component as MonoBehaviour)?.Send("Awake");
        return component;
    }
}

// The frame loop that the host drives: Update, then OnGUI.
public static class Engine
{
    public static void Frame()
    {
        Send("Update");
        GUILayout.Drawn.Clear();
        // Each behaviour gets OnGUI once per frame here, whereas Unity may call it several times
        // per frame, once per GUI event.
        Send("OnGUI");
    }

    private static void Send(string message)
    {
        foreach (var behaviour in GameObject.All.ToArray().SelectMany(o => o.GetComponents<MonoBehaviour>()))
            if (behaviour.enabled) behaviour.Send(message);
    }
}

public struct Vector3
{
    public float x, y, z;
    public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt(Math.Pow(a.x - b.x, 2) + Math.Pow(a.y - b.y, 2) + Math.Pow(a.z - b.z, 2));
}

public struct Color
{
    public float r, g, b;
    /// <summary>
    /// This Color has no alpha, whereas Unity's Color.white is opaque with alpha 1.
    /// </summary>
    public static Color white => new Color { r = 1f, g = 1f, b = 1f };
}

public static class Random
{
    private static readonly System.Random Source = new System.Random();
    public static int Range(int minInclusive, int maxExclusive) => Source.Next(minInclusive, maxExclusive);
}

public enum SystemLanguage { English, French, German, Spanish, Turkish, Italian }

public static class Application
{
    public static SystemLanguage systemLanguage;
}

public class AudioClip : Object
{
    public float[] data;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, data = new float[lengthSamples * channels] };

    public bool SetData(float[] data, int offsetSamples)
    {
        data.CopyTo(this.data, offsetSamples);
        return true;
    }
}

public class AudioSource : Behaviour
{
    public static AudioClip LastClip;
    public static Vector3 LastPosition;

    /// <summary>
    /// PlayClipAtPoint only records the clip and position and ignores volume, whereas Unity plays
    /// the clip from a temporary object.
    /// </summary>
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
    {
        LastClip = clip;
        LastPosition = position;
    }
}

public class Animator : Behaviour
{
    public string state;
    public void Play(string stateName) => state = stateName;
}

// IMGUI: controls add their text to Drawn; one the host pressed returns the host's value.
public static class GUILayout
{
    public static readonly List<string> Drawn = new();
    private static readonly Dictionary<string, float> Pressed = new();

    public static void Press(string text, float value = 1f) => Pressed[text] = value;
    public static void Label(string text) => Drawn.Add(text);

    public static bool Button(string text)
    {
        Drawn.Add(text);
        return Pressed.Remove(text);
    }

    public static bool Toggle(bool value, string text) => Button(text) ? !value : value;

    // A slider has no text: the host presses the label drawn just before it.
    public static float HorizontalSlider(float value, float leftValue, float rightValue) =>
        Pressed.TryGetValue(Drawn.Last(), out var pressed) && Pressed.Remove(Drawn.Last()) ? Math.Max(leftValue, Math.Min(rightValue, pressed)) : value;
}
