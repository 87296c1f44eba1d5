// The host's part (BepInEx and the game): loads the plug-in, plays one round, prints what the player sees.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using Fusion;
using LycansMod.Alpha;
using LycansMods.Shared;
using UnityEngine;
using static GameState.EGameState;

public static class Host
{
    // As BepInEx does: each [BepInPlugin] class becomes a component, Awake at once.
    public static BaseUnityPlugin[] LoadPlugins(Assembly assembly)
    {
        var manager = new GameObject("BepInEx_Manager");
        return assembly.GetTypes().Where(t => t.IsDefined(typeof(BepInPlugin))).Select(t => (BaseUnityPlugin)manager.AddComponent(t)).ToArray();
    }

    // The game on a host runner, then two wolves and two villagers. The host plays the first.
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

    // Lobby to play, where the server picks the Alpha; the host then takes the Alpha's seat.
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
        GUILayout.Press(ModConfigPanel.OpenButton);
        Engine.Frame();
        Console.WriteLine("Lobby, panel: " + string.Join(" | ", GUILayout.Drawn).Split('\n')[0]);
        GUILayout.Press("Voit ses alliés");
        GUILayout.Press("Bouge dans un piège");
        Engine.Frame();
        var alpha = StartRound(runner, players);
        alpha.Target = players[2];
        foreach (var stage in new[] { "Round start", "Meeting", "Safe kill", "Wolf form", "Trapped" })
        {
            if (stage == "Meeting") GameManager.State.SetState(Meeting);
            GameManager.State.SetState(Play);
            if (stage == "Safe kill") alpha.Interact(players[2]);
            alpha.IsWolf = stage == "Wolf form" || stage == "Trapped";
            alpha.IsTrapped = stage == "Trapped";
            Engine.Frame();
            Console.WriteLine($"{stage}: {alpha.PlayerData.Username} sees {ui.RoleText.Replace('\n', '+')}, prompt \"{ui.Interaction}\", counter {ui.actionShortcut.Text}, "
                + $"{players[2].PlayerData.Username} dead: {players[2].IsDead}, sound: {AudioSource.LastClip?.name}, speed: {alpha.MoveSpeed:0.##}");
        }
    }
}
