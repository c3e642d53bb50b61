/*
 * Supplies a fixed item list as a stage whose difficulties a test can change: UpdateItemParameter
 * copies NewDifficulties onto the items in order, so that array must be set beforehand with at
 * least one entry per item. Session builds a session with Fisher information and hill-climbing
 * estimation over the given stages and sets them as its pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdaptivityCore;

namespace AdaptivityCore.Tests {

    /// <summary>A minimal stage as a game hands it in; UpdateItemParameter sets the given new difficulties.</summary>
    public class TestStage : IAdaptivityStage {
        public readonly List<AdaptivityItem> Items;
        public float[] NewDifficulties;

        public TestStage(string prefix, params float[] difficulties) {
            // Task ids join prefix and difficulty, so prefix t and difficulty 3 give t3.
            this.Items = difficulties.Select(d => new AdaptivityItem { TaskId = prefix + d, Difficulty = d, DiscriminatingPower = 1 }).ToList();
        }

        public string TaskId { get; set; }
        public int PoolIdx { get; set; }
        public string Guid { get; set; }

        public List<AdaptivityItem> GenItems(AbilityType a, Func<List<float>, float> difficultyFunc = null, Func<List<float>, float> discriminationFunc = null, Func<List<float>, float> guessingProbFunc = null) {
            // Returns the list itself, so tests see the session's changes to difficulties through
            // Items.
            return this.Items;
        }

        public void UpdateItemParameter(AbilityType a) {
            for (var i = 0; i < this.Items.Count; i++) {
                this.Items[i].Difficulty = this.NewDifficulties[i];
            }
        }

        public static EstimationSession Session(float ability, int window, params IAdaptivityStage[] stages) {
            var session = new EstimationSession(AbilityType.TEST_ABILITY, new FisherInformation(), new MLEHillClimbing(), ability, window);
            session.SetStagePool(stages.ToList());
            return session;
        }
    }
}
