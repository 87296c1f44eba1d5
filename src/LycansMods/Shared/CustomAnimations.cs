using UnityEngine;

namespace LycansMods.Shared;

public static class CustomAnimations
{
    public static void Play(PlayerController player, string state) => player.GetComponent<Animator>()?.Play(state);
}
