using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace LycansMods.Shared;

/// <summary>
/// An assembly's embedded 16-bit PCM .wav files become clips named by file name, which the game's
/// follow sound plays.
/// </summary>
public static class AudioBank
{
    public static void LoadEmbedded(Assembly assembly)
    {
        var clips = HookPipeline.Kept<Dictionary<string, AudioClip>>("lycans.mods.audio1");
        foreach (var resource in assembly.GetManifestResourceNames())
        {
            if (!resource.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) continue;
            var name = Path.GetFileNameWithoutExtension(resource);
            name = name.Substring(name.LastIndexOf('.') + 1);
            using (var reader = new BinaryReader(assembly.GetManifestResourceStream(resource))) clips[name] = Decode(name, reader);
        }
        HookPipeline.Once("AudioBank", () => On.GameManager.Rpc_BroadcastFollowSound += (orig, runner, sound, position, range, volume) =>
        {
            if (clips.TryGetValue(sound.ToString(), out var clip)) AudioSource.PlayClipAtPoint(clip, position, volume);
            else orig(runner, sound, position, range, volume);
        });
    }

    private static AudioClip Decode(string name, BinaryReader reader)
    {
        int channels = 1, frequency = 44100;
        reader.ReadBytes(12);
        while (true)
        {
            var chunk = new string(reader.ReadChars(4));
            var body = reader.ReadBytes(reader.ReadInt32());
            if (chunk == "fmt ")
            {
                channels = BitConverter.ToInt16(body, 2);
                frequency = BitConverter.ToInt32(body, 4);
            }
            if (chunk != "data") continue;
            var samples = new float[body.Length / 2];
            for (var i = 0; i < samples.Length; i++) samples[i] = BitConverter.ToInt16(body, 2 * i) / 32768f;
            var clip = AudioClip.Create(name, samples.Length / channels, channels, frequency, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
