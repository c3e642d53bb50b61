/*
 * Drives an adaptive session from the command line over one fixed stage of nine items with
 * difficulties 1 to 9, starting at ability 3. Each argument either answers the served item, after
 * which the new ability is printed and the next item fetched, or denies it and takes the
 * replacement the session hands back. At the end all difficulties are recorded and each record is
 * printed in the order the session returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdaptivityCore;

namespace Example {

    /// <summary>A minimal stage as a game hands it in: a fixed list of items.</summary>
    class FixedStage : IAdaptivityStage {
        private readonly List<AdaptivityItem> items;

        public FixedStage(params float[] difficulties) {
            // Task ids come from the position, task0 to task8, and every item gets discriminating
            // power 1.
            this.items = difficulties.Select((d, i) => new AdaptivityItem { TaskId = "task" + i, Difficulty = d, DiscriminatingPower = 1 }).ToList();
        }

        public string TaskId { get; set; }
        public int PoolIdx { get; set; }
        public string Guid { get; set; }

        public List<AdaptivityItem> GenItems(AbilityType a, Func<List<float>, float> difficultyFunc = null, Func<List<float>, float> discriminationFunc = null, Func<List<float>, float> guessingProbFunc = null) {
            // Returns the same list instance on every call, whatever the arguments.
            return this.items;
        }

        public void UpdateItemParameter(AbilityType a) {
        }
    }

    /// <summary>Plays one step for each argument: s success, f failure, d deny the item just served.</summary>
    class Program {
        static void Main(string[] args) {
            var session = new EstimationSession(AbilityType.TEST_ABILITY, new FisherInformation(), new MLEHillClimbing(), 3, 5);
            session.SetStagePool(new List<IAdaptivityStage> { new FixedStage(1, 2, 3, 4, 5, 6, 7, 8, 9) });
            var item = session.GetNextItem();
            foreach (var step in args) {
                Console.WriteLine("served " + item.TaskId + " difficulty " + item.Difficulty);
                if (step == "d") {
                    // The returned replacement is already the served item, so the loop skips the
                    // answer and the fetch below.
                    item = session.DenyItem(item);
                    continue;
                }
                // Any argument other than s or d counts as a failure.
                session.AnswerItem(step == "s" ? AdaptivityItem.AnswerState.Success : AdaptivityItem.AnswerState.Failed);
                Console.WriteLine("ability " + session.CurrentAbility);
                item = session.GetNextItem();
            }
            session.RecordAllDifficulties();
            foreach (var record in session.GetRecordsOrdered()) {
                Console.WriteLine(record.ToString().TrimEnd());
            }
        }
    }
}
