// Stand-in for the game's own classes (global namespace, as in its assembly): what the mod calls.
using System;
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using static On.Chain;

public class GameManager : NetworkBehaviour
{
    public static GameManager Instance;
    public static GameState State;
    public bool BattleRoyale;
    public int WolfSpeed = 20;
    public int Score, MaxScore;
    public GameUI gameUI;

    // A new game loads its "UI Text" table afresh.
    public override void Spawned() => Wrap<Action<GameManager>>(On.GameManager.Spawned, self =>
    {
        Instance = self;
        State = self.GetComponent<GameState>();
        LocalizationSettings.StringDatabase["UI Text"] = new StringTable();
    })(this);

    // The game's own follow sounds are not part of this stand-in.
    public static void Rpc_BroadcastFollowSound(NetworkRunner runner, NetworkString<_16> sound, Vector3 position, float range, float volume) =>
        Wrap<Action<NetworkRunner, NetworkString<_16>, Vector3, float, float>>(On.GameManager.Rpc_BroadcastFollowSound, (r, s, p, g, v) => { })(runner, sound, position, range, volume);
}

public class GameState : NetworkBehaviour
{
    public enum EGameState { Lobby, Play, Meeting }

    public EGameState Current;
    public void SetState(EGameState next) => Wrap<Action<GameState, EGameState>>(On.GameState.SetState, (self, state) => self.Current = state)(this, next);
}

public static class PlayerRegistry
{
    public static readonly List<PlayerController> Players = new();
    public static void ForEach(Action<PlayerController> action) => Array.ForEach(Players.ToArray(), action);
}

public class PlayerController : NetworkBehaviour
{
    public enum PlayerRole { Villager = 0, Alchemist = 1, Hunter = 2, Wolf = 3 }

    public struct Data { public string Username; }

    public int Index;
    public Data PlayerData;
    public PlayerRole Role;
    public bool IsWolf, IsTrapped, IsDead; // IsWolf: in wolf form
    public PlayerController Target; // set by the host: the player this one faces
    // What the game did: this frame's speed, the last player interacted with.
    public float MoveSpeed;
    public PlayerController LastInteraction;

    public static PlayerController Local => PlayerRegistry.Players.Find(p => p.Object.HasInputAuthority);
    public PlayerRef Ref => Object.InputAuthority;
    public override void Spawned() => PlayerRegistry.Players.Add(this);
    public void Rpc_Kill(PlayerRef killer) => IsDead = true;
    public void Move(float speed) => Wrap<Action<PlayerController, float>>(On.PlayerController.Move, (self, s) => self.MoveSpeed = s)(this, speed);
    public bool CanMove() => Wrap<Func<PlayerController, bool>>(On.PlayerController.CanMove, self => !self.IsTrapped && !self.IsDead)(this);

    public void UpdateTargetPrompt(PlayerController target, bool inRange) => Wrap<Action<PlayerController, PlayerController, bool>>(On.PlayerController.UpdateTargetPrompt, (self, t, near) =>
        GameManager.Instance.gameUI.UpdateInteraction(near ? "UI_INTERACT" : "", Color.white, Managers.InputActionName.Interact))(this, target, inRange);

    // A wolf in wolf form kills the living player it interacts with.
    public void Interact(PlayerController target) => Wrap<Action<PlayerController, PlayerController>>(On.PlayerController.Interact, (self, t) =>
    {
        self.LastInteraction = t;
        if (self.IsWolf && !t.IsDead) t.Rpc_Kill(self.Ref);
    })(this, target);

    // The local player's prompt (in range within 2), then the move.
    public void Update() => Wrap<Action<PlayerController>>(On.PlayerController.Update, self =>
    {
        if (self.IsDead) return;
        if (self == Local)
        {
            var target = self.Target;
            self.UpdateTargetPrompt(target, target != null && Vector3.Distance(target.transform.position, self.transform.position) <= 2f);
        }
        self.MoveSpeed = 0f;
        if (self.CanMove()) self.Move(5f * (self.IsWolf ? 1f + GameManager.Instance.WolfSpeed / 100f : 1f));
    })(this);
}

public class GameUI : MonoBehaviour
{
    public class ActionShortcut { public string _previousKey, Text; }

    public readonly ActionShortcut actionShortcut = new();
    // What the player sees: the prompt, the role and its colour.
    public string Interaction, RoleText;
    public Color RoleColor;

    public void UpdateInteraction(string key, Color color, Managers.InputActionName action) => Interaction = Localize(key);

    // Skipped while the key is the one shown.
    public void UpdateAction(string key, Managers.InputActionName action, params object[] args)
    {
        if (key == actionShortcut._previousKey) return;
        actionShortcut._previousKey = key;
        var text = Localize(key);
        for (var i = 0; i < args.Length; i++) text = text.Replace("{" + (i + 1) + "}", args[i].ToString());
        actionShortcut.Text = text;
    }

    private static string Localize(string key) => LocalizationSettings.StringDatabase.GetTable("UI Text")?.GetEntry(key)?.Value ?? key;
}

public static class Managers
{
    public enum InputActionName { Interact }
}
