// The host's part, as BepInEx and the game play it: loads the plug-in, spawns a game on a host runner
// and plays one round, printing what the local player sees.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using Fusion;
using LycansMod.Alpha;
using LycansMods.Shared;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using static GameState.EGameState;

public static class Host
{
    // As BepInEx does: each [BepInPlugin] class becomes a component of its manager object, Awake at once.
    public static BaseUnityPlugin[] LoadPlugins(Assembly assembly)
    {
        var manager = new GameObject("BepInEx_Manager");
        return assembly.GetTypes().Where(t => t.IsDefined(typeof(BepInPlugin))).Select(t => (BaseUnityPlugin)manager.AddComponent(t)).ToArray();
    }

    // The game on a host runner, then four players: two wolves, two villagers. The host plays the first.
    public static PlayerController[] SpawnGame(NetworkRunner runner)
    {
        runner.LocalPlayer = new PlayerRef { PlayerId = 1 };
        var game = new GameObject("Game");
        game.AddComponent<GameState>();
        game.AddComponent<GameManager>().gameUI = game.AddComponent<GameUI>();
        runner.Spawn(game);
        return new[] { "Ana", "Bob", "Cyd", "Dan" }.Select((name, i) =>
        {
            var obj = new GameObject(name);
            obj.AddComponent<Animator>();
            var player = obj.AddComponent<PlayerController>();
            player.Index = i;
            player.PlayerData.Username = name;
            player.Role = i < 2 ? PlayerController.PlayerRole.Wolf : PlayerController.PlayerRole.Villager;
            runner.Spawn(obj, new PlayerRef { PlayerId = i + 1 });
            return player;
        }).ToArray();
    }

    // From the lobby into play, where the server picks the Alpha; the host then takes the Alpha's seat.
    public static PlayerController StartRound(NetworkRunner runner, PlayerController[] players)
    {
        GameManager.State.SetState(Lobby);
        GameManager.State.SetState(Play);
        var alpha = players.FirstOrDefault(p => ExtendedRoles.Get(p) == ExtendedRole.Alpha);
        runner.LocalPlayer = alpha?.Ref ?? runner.LocalPlayer;
        return alpha;
    }

    public static void Main()
    {
        LoadPlugins(typeof(Plugin).Assembly);
        var runner = new NetworkRunner();
        var players = SpawnGame(runner);
        var ui = GameManager.Instance.gameUI;
        LocalizationSettings.SelectedLocale = new Locale("fr");
        GUILayout.Press(ModConfigPanel.OpenButton);
        Engine.Frame();
        Console.WriteLine("Lobby, panel: " + string.Join(" | ", GUILayout.Drawn).Split('\n')[0]);
        GUILayout.Press("Voit ses alliés");
        GUILayout.Press("Bouge dans un piège");
        Engine.Frame();
        var alpha = StartRound(runner, players);
        alpha.Target = players[2];
        foreach (var stage in new[] { "Round start", "After a meeting", "Safe kill", "Wolf form", "Trapped" })
        {
            if (stage == "After a meeting") GameManager.State.SetState(Meeting);
            if (stage == "After a meeting") GameManager.State.SetState(Play);
            if (stage == "Safe kill") alpha.Interact(players[2]);
            alpha.IsWolf = stage == "Wolf form" || stage == "Trapped";
            alpha.IsTrapped = stage == "Trapped";
            Engine.Frame();
            Console.WriteLine($"{stage}: {alpha.PlayerData.Username} sees {ui.RoleText.Replace('\n', '+')}, prompt \"{ui.Interaction}\", counter {ui.actionShortcut.Text}, "
                + $"dead: {string.Join(",", players.Where(p => p.IsDead).Select(p => p.PlayerData.Username))}, sound: {AudioSource.LastClip?.name}, speed: {alpha.MoveSpeed:0.##}");
        }
    }
}
