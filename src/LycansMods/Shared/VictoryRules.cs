/*
 * Lets mods decide the end-of-game check. Each registered step sees the alive counts and whether
 * the check came from the score, and may return a decision. Run builds the shared data, runs the
 * Before steps and returns the stored decision as an int matching VictoryDecision.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared
{
    public enum VictoryDecision
    {
        NoOpinion,
        Continue,
        Village,
        Wolves
    }

    public sealed class VictoryContext
    {
        private readonly IDictionary<string, object> _data;

        internal VictoryContext(IDictionary<string, object> data) => _data = data;

        public bool FromScore     => (bool)  _data["fromScore"];
        public int  WolvesAlive   => (int)   _data["wolves"];
        public int  OthersAlive   => (int)   _data["others"];
        public bool IsMeeting     => GameManager.State != null && GameManager.State.Current == GameState.EGameState.Meeting;
        public int  Score         => GameManager.Instance.Score;
        public int  MaxScore      => GameManager.Instance.MaxScore;
    }

    public static class VictoryRules
    {
        public const string Method = "GameManager.CheckForEndGame";

        private const string DecisionKey = "decision";
        /// <summary>
        /// Pre-boxed values indexed by the decision's int, so VictoryDecision's implicit order 0..3
        /// must stay in step with this array.
        /// </summary>
        private static readonly object[] Boxed = { 0, 1, 2, 3 };

        public static void Decide(int priority, string owner, Func<VictoryContext, VictoryDecision> step)
        {
            HookPipeline.Register(Method, priority, owner, HookPhase.Before, data =>
            {
                var decision = step(new VictoryContext(data));
                // NoOpinion leaves the data untouched; any other decision overwrites the stored
                // one and marks the call cancelled.
                if (decision == VictoryDecision.NoOpinion) return;
                data[DecisionKey] = Boxed[(int)decision];
                data["cancel"] = HookPipeline.True;
            });
        }

        public static int Run(bool fromScore, int wolvesAlive, int othersAlive)
        {
            var data = new Dictionary<string, object>
            {
                ["fromScore"] = fromScore,
                ["wolves"] = wolvesAlive,
                ["others"] = othersAlive,
                [DecisionKey] = Boxed[0],
                ["cancel"] = HookPipeline.False
            };
            HookPipeline.RunBefore(Method, data);
            // Returns 0 when no step decided; e.g. a step returning Wolves makes this 3.
            return (int)data[DecisionKey];
        }
    }
}
