/*
 * Drives the Alpha mod through Host and the frame loop, using one runner, one set of players and
 * one carrier shared by all tests. Round restores the recorded config defaults, resets every
 * player and starts a round before entering Play. Each test then changes settings or game state,
 * runs Engine.Frame, and checks the carrier's AlphaState, the UI, the last sound, the drawn panel
 * texts or the log lines.
 */
using System;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using Fusion;
using LycansMod.Alpha;
using LycansMods.Shared;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;
using static GameState.EGameState;
using static PlayerController.PlayerRole;

public class Tests
{
    // Loaded once per run, as the host loads it. Players 0 and 1 are wolves.
    private static readonly NetworkRunner Runner = new NetworkRunner();
    private static readonly BaseUnityPlugin Mod = Host.LoadPlugins(typeof(Plugin).Assembly)[0];
    private static readonly PlayerController[] Players = Host.SpawnGame(Runner);
    /// <summary>
    /// Round writes these back by position, which relies on Config.Values enumerating in the same
    /// order while no entry is added or removed. Using dynamic reads Value whatever the entry's
    /// type is.
    /// </summary>
    private static readonly object[] Defaults = Mod.Config.Values.Select(entry => (object)((dynamic)entry).Value).ToArray();

    // Explicit, so the fields above are set before the first test, whichever it is.
    static Tests()
    {
    }

    private static GameUI Ui => GameManager.Instance.gameUI;
    private static AlphaState State => ModNetworkHub.Carrier.GetComponent<AlphaState>();
    /// <summary>
    /// Config keys take the form "section.key". The assignment goes through the entry's Value
    /// setter, which clamps the value when a range was bound.
    /// </summary>
    private static void Set(string key, object value) => ((dynamic)Mod.Config["Général." + key]).Value = (dynamic)value;

    // A new round with the default settings, everyone alive, human and free.
    private static PlayerController Round(bool meeting = true, int wolves = 2)
    {
        for (var i = 0; i < Defaults.Length; i++) ((dynamic)Mod.Config.Values.ElementAt(i)).Value = (dynamic)Defaults[i];
        foreach (var p in Players)
        {
            p.IsDead = p.IsWolf = p.IsTrapped = false;
            p.Target = p.LastInteraction = null;
            p.Role = p.Index < wolves ? Wolf : Villager;
        }
        var alpha = Host.StartRound(Runner, Players);
        // Entering Meeting before Play unlocks the alpha, so meeting: false leaves it locked.
        if (meeting) GameManager.State.SetState(Meeting);
        GameManager.State.SetState(Play);
        Engine.Frame();
        return alpha;
    }

    [Fact]
    public void Load_RegistersTheModAndLogs()
    {
        Assert.Contains("[Info   :Lycans Alpha] Lycans Alpha 1.0.1 chargé (actif=True).", ManualLogSource.Lines);
        Assert.Equal((true, 6, "role:Alpha", true), (Mod.enabled, Mod.Config.Count, ModRegistry.Mods[Plugin.Guid], State != null));
    }

    [Fact]
    public void Update_CopiesTheSixSettings()
    {
        Round();
        foreach (dynamic entry in Mod.Config.Values) entry.Value = entry.Value is bool on ? !on : entry.Value + 5;
        Engine.Frame();
        Assert.Equal((false, 6, 15, 15, true, true), (State.Enabled, State.Count, State.SpeedIncrease, State.TrapSpeedReduce, State.WolvesInfos, State.CanMoveWhileTrapped));
    }

    [Fact]
    public void RoundStart_MakesOnePlainWolfAlpha_AfterClearingRoles_UnlockedAtTheFirstMeeting()
    {
        // Remaining 0 and a Knight on player 3 are set first, so the round start can be seen
        // clearing them: player 3 falls back to its game role and the budget returns to 1.
        State.Remaining = 0;
        ExtendedRoles.Set(3, ExtendedRole.Knight);
        var alpha = Round(meeting: false);
        Assert.Equal(new[] { alpha }, Players.Where(p => ExtendedRoles.Get(p) == ExtendedRole.Alpha));
        Assert.Equal((Wolf, ExtendedRole.Villager, 1, false), (alpha.Role, ExtendedRoles.Get(Players[3]), State.Remaining, State.Unlocked));
        GameManager.State.SetState(Meeting);
        Assert.True(State.Unlocked);
    }

    [Theory, InlineData("no plain wolf"), InlineData("battle royale"), InlineData("mod off")]
    public void RoundStart_NoAlpha(string why)
    {
        Round(wolves: why == "no plain wolf" ? 0 : 2);
        // The flag is reset before asserting, so a failed assertion cannot leave Battle Royale on
        // for the other tests.
        GameManager.Instance.BattleRoyale = why == "battle royale";
        Set("Active", why != "mod off");
        var alpha = Host.StartRound(Runner, Players);
        GameManager.Instance.BattleRoyale = false;
        Assert.Null(alpha);
    }

    [Fact]
    public void SafeKill_KillsQuietlyOnTheServer()
    {
        var alpha = Round();
        // The target is at x 1 only during the kill, so a sound position of 1 places the sound at
        // the target. A null LastInteraction shows that the game's Interact never ran.
        Players[2].transform.position.x = 1;
        alpha.Interact(Players[2]);
        Players[2].transform.position.x = 0;
        Assert.Equal((true, null, 0), (Players[2].IsDead, alpha.LastInteraction, State.Remaining));
        Assert.Equal(("ALPHA_KILL", 1f, "punching"), (AudioSource.LastClip.name, AudioSource.LastPosition.x, alpha.GetComponent<Animator>().state));
    }

    [Theory, InlineData("wolf form"), InlineData("locked"), InlineData("no budget"), InlineData("wolf-team target"),
     InlineData("dead target"), InlineData("itself"), InlineData("outside play")]
    public void SafeKill_RefusedLetsTheGameInteract(string why)
    {
        var alpha = Round(meeting: why != "locked");
        // With the wolves at indexes 0 and 1, Index ^ 1 picks the other wolf: 0 gives 1 and 1
        // gives 0.
        var target = why == "wolf-team target" ? Players[alpha.Index ^ 1] : why == "itself" ? alpha : Players[2];
        alpha.IsWolf = why == "wolf form";
        target.IsDead = why == "dead target";
        if (why == "no budget") State.Remaining = 0;
        if (why == "outside play") GameManager.State.SetState(Meeting);
        var budget = State.Remaining;
        alpha.Interact(target);
        // A refusal lets the game's Interact run, so LastInteraction is the target and the budget
        // is unchanged. The target ends up dead only in the wolf-form and already-dead cases.
        Assert.Equal((target, budget, why == "wolf form" || why == "dead target"), (alpha.LastInteraction, State.Remaining, target.IsDead));
    }

    [Fact]
    public void LocalAlpha_SeesTheSafeKillPrompt_ItsCounterEachFrame_AndItsRoleWithAllies()
    {
        var alpha = Round();
        alpha.Target = Players[2];
        Set("VoitSesAllies", true);
        Ui.actionShortcut.Text = null;
        Engine.Frame();
        var seen = (Ui.Interaction, Ui.actionShortcut.Text, Ui.RoleText, Ui.RoleColor);
        Ui.actionShortcut.Text = null;
        Engine.Frame();
        // The role text adds the other wolf on a new line, since VoitSesAllies is on and the
        // viewer never lists itself.
        Assert.Equal((Translations.Text("Tordre le cou", "Safe Kill"), "1 / 1", "Alpha\n" + Players[alpha.Index ^ 1].PlayerData.Username, Color.white), seen);
        Assert.Equal("1 / 1", Ui.actionShortcut.Text);
        GameManager.State.SetState(Lobby);
        Ui.actionShortcut.Text = null;
        Engine.Frame();
        Assert.Null(Ui.actionShortcut.Text);
    }

    [Fact]
    public void Movement_AlphaWolfFaster_TrappedAlphaMovesSlowerOnlyWhenAllowed()
    {
        var alpha = Round();
        var other = Players[alpha.Index ^ 1];
        alpha.IsWolf = other.IsWolf = true;
        Engine.Frame();
        // Speeds are rounded to three places because the alpha's speed comes from float
        // arithmetic.
        var free = (other.MoveSpeed, (float)Math.Round(alpha.MoveSpeed, 3));
        alpha.IsTrapped = other.IsTrapped = true;
        Engine.Frame();
        var stuck = alpha.MoveSpeed;
        Set("BougeSiPiege", true);
        Engine.Frame();
        Assert.Equal(((6f, 6.5f), 0f, 3.5f, 0f), (free, stuck, (float)Math.Round(alpha.MoveSpeed, 3), other.MoveSpeed));
    }

    [Fact]
    public void Panel_ListsTheModAndWritesItsSettings()
    {
        Round();
        // A press is read when its control is next drawn, so the button is pressed before the
        // frame. Skip(1) passes over the button's own text.
        GUILayout.Press(ModConfigPanel.OpenButton);
        Engine.Frame();
        Assert.Equal(new[] { "roles", Plugin.Name }, GUILayout.Drawn.Skip(1).Take(2));
        Assert.StartsWith("<b>Camp :</b> lycans", GUILayout.Drawn.Last());
        // The slider is pressed through the label drawn just before it. The first frame's OnGUI
        // calls the setters. The second frame's Update, which runs before OnGUI, copies the new
        // values into State.
        GUILayout.Press("Kills discrets (toute la partie)", 4);
        GUILayout.Press("Voit ses alliés");
        Engine.Frame();
        Engine.Frame();
        Assert.Equal((4, true), (State.Count, State.WolvesInfos));
    }

    [Fact]
    public void Translations_LanguageChoiceFallbacks_AndThePushIntoTheGameTable()
    {
        // Under language es, TEST_FALL shows its en text both in Get and in the game's UI Text
        // table, TEST_FR shows its only text, and an unknown key comes back as itself.
        Func<string> shown = () => LocalizationSettings.StringDatabase.GetTable("UI Text").GetEntry("TEST_FALL").Value;
        Translations.Add("TEST_FALL", "fr", "en", "de", "", null, "it");
        Translations.Add("TEST_FR", "fr", null);
        string saved = null;
        Translations.PublishLanguageSetting("es", choice => saved = choice);
        var seen = new[] { "TEST_FALL", "TEST_FR", "NO_SUCH_KEY" }.Select(Translations.Get).Append(shown()).ToList();
        Translations.SetLanguage(null);
        Application.systemLanguage = SystemLanguage.German;
        seen.AddRange(new[] { saved, Translations.Get("TEST_FALL") });
        LocalizationSettings.SelectedLocale = new Locale("fr");
        seen.Add(shown());
        GameManager.Instance.Spawned();
        seen.Add(shown());
        Application.systemLanguage = SystemLanguage.English;
        LocalizationSettings.SelectedLocale = null;
        Assert.Equal(new[] { "en", "fr", "NO_SUCH_KEY", "en", "auto", "de", "fr", "fr" }, seen);
    }

    [Fact]
    public void VictoryRules_FirstDecisionOrZero()
    {
        VictoryRules.Decide(2, "b", ctx => ctx.FromScore ? VictoryDecision.Village : VictoryDecision.NoOpinion);
        VictoryRules.Decide(1, "a", ctx => ctx.WolvesAlive >= ctx.OthersAlive ? VictoryDecision.Wolves : VictoryDecision.NoOpinion);
        // Priority 1 runs first. Run(true, 2, 1) gets a's Wolves, 3, even though b would say
        // Village. Run(true, 1, 2) falls through to b's Village, 2. Run(false, 1, 2) finds no
        // opinion and gives 0.
        Assert.Equal((3, 2, 0), (VictoryRules.Run(true, 2, 1), VictoryRules.Run(true, 1, 2), VictoryRules.Run(false, 1, 2)));
    }

    [Fact]
    public void VoteRules_StepsByPriority_WeightsCancelAndElimination()
    {
        var seen = "";
        // Step a, with priority 1, raises player 0's weight to 2, and then b cancels, so c never
        // sets 9. The after-step still runs and sees weight 2.
        VoteRules.Before(2, "b", ctx => ctx.Cancel = true);
        VoteRules.Before(1, "a", ctx => ctx.SetWeight(Players[0], ctx.GetWeight(Players[0]) + 1));
        VoteRules.Before(3, "c", ctx => ctx.SetWeight(Players[0], 9));
        VoteRules.After(1, "d", ctx => seen = ctx.GetWeight(Players[0]) + " " + ctx.Eliminated.PlayerData.Username);
        var data = VoteRules.NewData();
        data["eliminated"] = Players[3];
        HookPipeline.RunBefore(VoteRules.Method, data);
        HookPipeline.RunAfter(VoteRules.Method, data);
        Assert.Equal("2 Dan", seen);
    }

    [Fact]
    public void DevMode_KeepsANonStableModOff()
    {
        // When LYCANS_MODS_DEV is not 1, a beta status disables the plugin. The test re-enables it
        // at once so the shared mod stays on for the other tests.
        var kept = DevMode.Guard(Mod, Plugin.Name, "beta");
        var enabled = Mod.enabled;
        Mod.enabled = true;
        Assert.Equal((false, false), (kept, enabled));
    }
}
