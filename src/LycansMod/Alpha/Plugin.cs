/*
 * Adds an Alpha role to the wolf team. At each server round start one plain wolf is picked at
 * random; it then runs faster in wolf form and, in human form once a meeting has been entered, can
 * kill a non-wolf target with the interact key a limited number of times per round. Settings live
 * in local BepInEx entries, which the state-authority peer copies every frame into the networked
 * AlphaState so all peers apply the same values. Behaviour is attached through the shared rule
 * pipelines, plus a PlayerController.Update hook that draws the remaining-kill counter.
 */
using BepInEx;
using BepInEx.Configuration;
using LycansMods.Shared;
using UnityEngine;

namespace LycansMod.Alpha
{
    [BepInPlugin(Guid, Name, Version)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "lycans.alpha";
        public const string Name = "Lycans Alpha";
        public const string Version = "1.0.1";
        public const string Status = "stable";

        /// <summary>
        /// Priority values passed to the matching rule registrations in Awake.
        /// </summary>
        private const int RoundStartPriority = 100;
        private const int MeetingPriority = 100;
        private const int InteractPriority = 20;
        private const int TargetPriority = 20;
        private const int MovementPriority = 200;
        private const int CanMovePriority = 150;
        /// <summary>
        /// Used both to send the kill request and to register its handler, so the two must stay
        /// identical.
        /// </summary>
        private const string SafeKillAction = "alpha.safekill";

        private static ConfigEntry<bool> _enabled;
        private static ConfigEntry<int> _safeKillCount;
        private static ConfigEntry<int> _speedIncrease;
        private static ConfigEntry<int> _trapSpeedReduce;
        private static ConfigEntry<bool> _wolvesInfos;
        private static ConfigEntry<bool> _canMoveWhileTrapped;

        /// <summary>
        /// Looked up fresh on every access and null while no carrier exists, so callers copy it
        /// into a local and check it; IsAlpha performs that check for the rules that dereference it
        /// afterwards.
        /// </summary>
        private static AlphaState State => ModNetworkHub.Carrier?.GetComponent<AlphaState>();

        private void Awake()
        {
            Log.Use(Logger);
            // When the guard refuses, nothing below is registered and the plugin stays inert.
            if (!DevMode.Guard(this, Name, Status)) return;

            _enabled           = Config.Bind("Général", "Active", true, "Activé par défaut, comme dans l'ancien modpack.");
            // AcceptableValueRange clamps the file value to 1..10, the same limits the panel's
            // AddInt is given.
            _safeKillCount     = Config.Bind("Général", "NombreKillsDiscrets", 1,
                new ConfigDescription("Kills discrets pour toute la partie (pas de recharge).", new AcceptableValueRange<int>(1, 10)));
            _speedIncrease     = Config.Bind("Général", "BonusVitessePourcent", 10,
                new ConfigDescription("Vitesse en plus de celle des loups (%), sous forme de loup.", new AcceptableValueRange<int>(0, 100)));
            _trapSpeedReduce   = Config.Bind("Général", "RalentissementPiegePourcent", 10,
                new ConfigDescription("Ralentissement (%) quand l'Alpha est piégé et peut bouger.", new AcceptableValueRange<int>(0, 100)));
            _wolvesInfos       = Config.Bind("Général", "VoitSesAllies", false, "L'Alpha voit le nom des autres loups.");
            _canMoveWhileTrapped = Config.Bind("Général", "BougeSiPiege", false, "L'Alpha peut bouger (ralenti) dans un piège.");

            Translations.Add("ROLE_ALPHA", "Alpha", "Alpha");
            Translations.Add("ALPHA_UI_SAFE_KILL", "Tordre le cou", "Safe Kill", "Genick brechen", "Torcer el cuello", "Boynunu kır", "Spezzare il collo");
            // {1} and {2} receive Remaining and Count in ShowKillsLeft, e.g. "1 / 1" before any
            // kill with the default count.
            Translations.Add("ALPHA_UI_KILLS", "{1} / {2}", "{1} / {2}");
            Translations.Add("ALPHA_UI_KILLS_2", "{1} / {2}", "{1} / {2}");
            AudioBank.LoadEmbedded(typeof(Plugin).Assembly);

            ModRegistry.Register(Guid, "role:Alpha");
            ModConfigRegistry.RegisterMod(Name, () => _enabled.Value, v => _enabled.Value = v)
                .Chapter("roles", "Un loup devient l'Alpha : plus rapide en loup, il peut tordre le cou d'un villageois sous forme humaine.")
                .ForRole("Alpha").Wiki("<b>Camp :</b> lycans · <b>Difficulté :</b> difficile\nAu début de la partie, un des loups devient l'<b>Alpha</b>, le chef de meute.\n• Sous forme de loup, il court un peu plus vite que les autres loups.\n• Sous forme <b>humaine</b>, à partir de la fin du premier meeting, il peut <b>tordre le cou</b> d'un villageois à très courte portée : pas de transformation, pas de fumée noire, juste un petit bruit sourd.\n• Ces kills discrets sont <b>limités sur toute la partie</b> (ils ne se rechargent pas) : le compteur s'affiche en bas de l'écran.\n• Pris dans un piège, il est ralenti (ou bloqué, selon le réglage « Bouge dans un piège »).\n<i>Conseil :</i> garde tes kills discrets pour les moments où une transformation te trahirait.")
                .AddInt("Kills discrets (toute la partie)", () => _safeKillCount.Value, v => _safeKillCount.Value = v, 1, 10, "Nombre total de kills discrets de l'Alpha sur toute la partie : ils ne se rechargent pas.")
                .AddInt("Bonus de vitesse (%)", () => _speedIncrease.Value, v => _speedIncrease.Value = v, 0, 100)
                .AddBool("Bouge dans un piège", () => _canMoveWhileTrapped.Value, v => _canMoveWhileTrapped.Value = v)
                .AddInt("Ralentissement piégé (%)", () => _trapSpeedReduce.Value, v => _trapSpeedReduce.Value = v, 0, 100)
                .AddBool("Voit ses alliés", () => _wolvesInfos.Value, v => _wolvesInfos.Value = v);
            ModConfigPanel.EnsureInstalled();
            ModNetworkHub.Register<AlphaState>();
            // The visibility check reads the synced WolvesInfos flag and is null-guarded because
            // State is null while no carrier exists.
            ExtendedRoles.RegisterDisplay(ExtendedRole.Alpha, "ROLE_ALPHA", Color.white, true,
                () => State != null && State.WolvesInfos);

            // Round start resets the kill budget and picks the Alpha. The Meeting step then sets
            // Unlocked, which keeps discreet kills off until a meeting has been entered that
            // round. Both write networked state, so they act only on the server.
            GameStateRules.OnRoundStartServer(RoundStartPriority, Name, AssignAlpha);
            GameStateRules.AfterEnter(GameState.EGameState.Meeting, MeetingPriority, Name, ctx =>
            {
                var state = State;
                if (ctx.IsServer && state != null) state.Unlocked = true;
            });
            // Interaction is split in two: TrySafeKill validates and sends a named request, and
            // the handler registered under that name validates again and performs the kill.
            InteractRules.Before(InteractPriority, Name, TrySafeKill);
            ActionRequests.Register(SafeKillAction, (actor, targetIndex, _) => DoSafeKill(actor, PlayerLookup.ByIndex(targetIndex)));
            PlayerTargetRules.Offer(TargetPriority, Name, OfferSafeKill);

            MovementRules.Before(MovementPriority, Name, AdjustSpeed);
            // State is dereferenced only after IsAlpha succeeds, which already proves it non-null;
            // in every other case the rule stays neutral.
            CanMoveRules.Decide(CanMovePriority, Name, self =>
                IsAlpha(self) && self.IsTrapped && State.CanMoveWhileTrapped ? CanMoveDecision.Allow : CanMoveDecision.NoOpinion);
            // Runs the original update first, then refreshes the counter every frame, only for the
            // local player and only when that player is the Alpha.
            On.PlayerController.Update += (orig, self) =>
            {
                orig(self);
                if (self != null && self == PlayerController.Local && IsAlpha(self)) ShowKillsLeft();
            };

            Logger.LogInfo($"{Name} {Version} chargé (actif={_enabled.Value}).");
        }

        /// <summary>
        /// Only the state-authority peer copies config into the networked state. Other peers return
        /// early and use what that peer synced, so their own entries do not affect play.
        /// </summary>
        private void Update()
        {
            var state = State;
            if (state == null || !state.Object.HasStateAuthority) return;
            state.Enabled = _enabled.Value;
            // Count is the counter's denominator. Remaining is reset from config only at round
            // start, so changing the setting mid-round moves the total but not the kills left.
            state.Count = _safeKillCount.Value;
            state.SpeedIncrease = _speedIncrease.Value;
            state.TrapSpeedReduce = _trapSpeedReduce.Value;
            state.WolvesInfos = _wolvesInfos.Value;
            state.CanMoveWhileTrapped = _canMoveWhileTrapped.Value;
        }

        /// <summary>
        /// Requires the networked Enabled flag, so switching the mod off on the authority peer
        /// disables every Alpha rule on all peers even though the role stays assigned.
        /// </summary>
        private static bool IsAlpha(PlayerController player)
        {
            var state = State;
            return state != null && state.Enabled && player != null
                && ExtendedRoles.Get(player) == ExtendedRole.Alpha;
        }

        private static void AssignAlpha()
        {
            var state = State;
            // A disabled mod, a missing state or battle royale mode skips the whole step, leaving
            // Remaining and Unlocked as they were.
            if (!_enabled.Value || state == null || GameManager.Instance.BattleRoyale) return;

            state.Remaining = _safeKillCount.Value;
            state.Unlocked = false;

            var wolves = new System.Collections.Generic.List<PlayerController>();
            PlayerRegistry.ForEach(p =>
            {
                // Only players whose extended role is plain Wolf qualify, so a wolf already
                // holding another extended role is never made Alpha.
                if (p != null && p.Role == PlayerController.PlayerRole.Wolf && ExtendedRoles.Get(p) == ExtendedRole.Wolf)
                    wolves.Add(p);
            });
            if (wolves.Count == 0) { Log.Info("[Alpha] Aucun loup à transformer en Alpha."); return; }

            // Random.Range with int bounds excludes the upper bound: with three wolves the index
            // is 0, 1 or 2.
            var chosen = wolves[UnityEngine.Random.Range(0, wolves.Count)];
            ExtendedRoles.Set(chosen.Index, ExtendedRole.Alpha);
            Log.Info($"[Alpha] Alpha : {chosen.PlayerData.Username} (index {chosen.Index}).");
        }

        /// <summary>
        /// Shared by the prompt, the request and its handler so all three agree. It fails in wolf
        /// form, before Unlocked is set, once Remaining reaches 0, and on a null, dead, self or
        /// wolf-team target.
        /// </summary>
        private static bool CanSafeKill(PlayerController self, PlayerController target)
        {
            var state = State;
            return IsAlpha(self)
                && !self.IsWolf                    // sous forme humaine uniquement
                && state.Unlocked
                && state.Remaining > 0
                && target != null && target != self
                && !target.IsDead
                && !ExtendedRoles.IsWolfTeam(target);
        }

        private static void TrySafeKill(InteractContext ctx)
        {
            var self = ctx.Player;
            if (GameManager.State.Current != GameState.EGameState.Play
                || !CanSafeKill(self, ctx.TargetPlayer)) return;

            // The interaction is claimed for the kill on this peer whether or not this peer is the
            // one ShouldSendFrom selects to send the request.
            ctx.Handled = true;
            if (ActionRequests.ShouldSendFrom(self))
                ActionRequests.Request(SafeKillAction, self, ctx.TargetPlayer.Index);
        }

        private static void DoSafeKill(PlayerController self, PlayerController target)
        {
            // Checked again when the request is handled, since things can change after sending;
            // e.g. a second request arriving after Remaining dropped to 0 does nothing.
            if (GameManager.State.Current != GameState.EGameState.Play
                || !CanSafeKill(self, target)) return;

            var state = State;
            // With a Count of 1, the first kill takes Remaining to 0 and CanSafeKill refuses every
            // later attempt for the rest of the round.
            state.Remaining--;
            target.Rpc_Kill(self.Ref);
            GameManager.Rpc_BroadcastFollowSound(self.Runner, "ALPHA_KILL",
                target.transform.position, 6f, 0.15f);
            CustomAnimations.Play(self, "punching");
            Log.Info($"[Alpha] Kill discret de {self.Index} sur {target.Index}, restants={state.Remaining}.");
        }

        private static bool OfferSafeKill(PlayerTargetContext ctx)
        {
            // If the target is out of range or not allowed, this returns false without touching
            // the prompt; otherwise it sets the safe-kill label and returns true.
            if (!ctx.InRange || !CanSafeKill(ctx.Player, ctx.Target)) return false;
            GameManager.Instance.gameUI.UpdateInteraction("ALPHA_UI_SAFE_KILL",
                Color.white, Managers.InputActionName.Interact);
            return true;
        }

        private static void AdjustSpeed(MovementContext ctx)
        {
            var self = ctx.Player;
            // Only the Alpha in wolf form is adjusted; in human form it keeps the normal speed.
            if (!self.IsWolf || !IsAlpha(self)) return;
            var state = State;
            var baseSpeed = GameManager.Instance.WolfSpeed;
            var factor = self.IsTrapped && state.CanMoveWhileTrapped
                ? 1f - (baseSpeed + state.TrapSpeedReduce) / 100f
                : 1f + (baseSpeed + state.SpeedIncrease) / 100f;
            // Dividing treats ctx.Speed as already carrying a 1 + WolfSpeed/100 multiplier and
            // swaps that multiplier for factor. With WolfSpeed 20 and SpeedIncrease 10, 1.30 /
            // 1.20 gives about 1.083. When trapped with movement allowed and TrapSpeedReduce 10,
            // (1 - 0.30) / 1.20 gives about 0.583.
            ctx.Speed *= factor / (1f + baseSpeed / 100f);
        }

        private static void ShowKillsLeft()
        {
            var state = State;
            var ui = GameManager.Instance?.gameUI;
            // Nothing is drawn in the lobby or without a game UI. State is non-null here because
            // the only caller has already passed IsAlpha.
            if (ui == null || GameManager.State.Current == GameState.EGameState.Lobby) return;
            // Même clé d'action, deux rendus : alterner force UpdateAction à chaque image.
            var key = ui.actionShortcut._previousKey != "ALPHA_UI_KILLS" ? "ALPHA_UI_KILLS" : "ALPHA_UI_KILLS_2";
            ui.UpdateAction(key, Managers.InputActionName.Interact, state.Remaining, state.Count);
        }
    }

    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "LycansMod.Alpha";
        public const string PLUGIN_NAME = PLUGIN_GUID;
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
