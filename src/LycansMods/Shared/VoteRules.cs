/*
 * Wraps the vote-ending data dictionary in VoteContext so Before and After steps can read and
 * change per-voter weights, see the eliminated player and cancel the call. NewData seeds only
 * weights and cancel, so Eliminated is null until a value is stored under "eliminated".
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared
{
    public sealed class VoteContext
    {
        private readonly IDictionary<string, object> _data;

        internal VoteContext(IDictionary<string, object> data) => _data = data;

        private Dictionary<int, int> Weights => (Dictionary<int, int>)_data["weights"];

        public int GetWeight(PlayerController voter)
        {
            int weight;
            // Weights are keyed by the voter's player id; a voter with no entry counts as 1.
            return Weights.TryGetValue(voter.Ref.PlayerId, out weight) ? weight : 1;
        }

        public void SetWeight(PlayerController voter, int weight) => Weights[voter.Ref.PlayerId] = weight;

        public PlayerController Eliminated
        {
            get
            {
                object eliminated;
                // A missing key gives null.
                return _data.TryGetValue("eliminated", out eliminated) ? (PlayerController)eliminated : null;
            }
        }

        public bool Cancel
        {
            // Reads and writes the same "cancel" key that NewData seeds with False, through
            // HookPipeline's helpers.
            get => HookPipeline.IsCancelled(_data);
            set => _data["cancel"] = HookPipeline.Box(value);
        }
    }

    public static class VoteRules
    {
        public const string Method = "GameManager.EndVote";

        public static void Before(int priority, string owner, Action<VoteContext> step)
        {
            HookPipeline.Register(Method, priority, owner, HookPhase.Before, data => step(new VoteContext(data)));
        }

        public static void After(int priority, string owner, Action<VoteContext> step)
        {
            HookPipeline.Register(Method, priority, owner, HookPhase.After, data => step(new VoteContext(data)));
        }

        public static IDictionary<string, object> NewData()
        {
            return new Dictionary<string, object>
            {
                ["weights"] = new Dictionary<int, int>(),
                ["cancel"] = HookPipeline.False
            };
        }
    }
}
