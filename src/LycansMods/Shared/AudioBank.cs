/*
 * Turns embedded sounds into Unity clips and adds one Rpc_BroadcastFollowSound hook, which plays a
 * matching clip locally instead of the game's sound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NAudio.Wave;
using UnityEngine;

namespace LycansMods.Shared;

/// <summary>
/// An assembly's embedded .wav files become clips named by file name, which the game's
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
            // Only the text after the last dot is kept. A resource named Mod.Sounds.ALPHA_KILL.wav
            // loses .wav and then its prefix, leaving ALPHA_KILL, which is the name the follow
            // sound must give.
            name = name.Substring(name.LastIndexOf('.') + 1);
            using (var wav = new WaveFileReader(assembly.GetManifestResourceStream(resource)))
            {
                // SampleCount counts frames, so the interleaved buffer holds frames times channels
                // floats.
                var samples = new float[wav.SampleCount * wav.WaveFormat.Channels];
                wav.ToSampleProvider().Read(samples, 0, samples.Length);
                // A later resource with the same trimmed name replaces the earlier clip.
                clips[name] = AudioClip.Create(name, (int)wav.SampleCount, wav.WaveFormat.Channels, wav.WaveFormat.SampleRate, false);
                clips[name].SetData(samples, 0);
            }
        }
        HookPipeline.Once("AudioBank", () => On.GameManager.Rpc_BroadcastFollowSound += (orig, runner, sound, position, range, volume) =>
        {
            if (clips.TryGetValue(sound.ToString(), out var clip)) AudioSource.PlayClipAtPoint(clip, position, volume);
            else orig(runner, sound, position, range, volume);
        });
    }
}
