/*
 * Checks the adaptive session and its parts with xUnit facts, mostly on TestStage pools whose item
 * difficulty equals the number in the task id. Sessions from TestStage.Session use Fisher
 * information and hill-climbing estimation, so at a start ability of 3 the item t3 is served
 * first. The facts cover serving, answering, denying and unanswering, stage restriction, resuming
 * from stored records, difficulty normalization, record logging, and the information, estimate and
 * likelihood values themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdaptivityCore;
using AdaptivityCore.AdaptivityCore.Persistence;
using UnityEngine;
using Xunit;
using static AdaptivityCore.AdaptivityItem;

namespace AdaptivityCore.Tests {

    public class JobTests {

        private static TestStage OneToFive() {
            return new TestStage("t", 1, 2, 3, 4, 5);
        }

        /// <summary>
        /// Builds a free-standing item for the IRT checks: discrimination 1, no guessing and a
        /// success unless told otherwise.
        /// </summary>
        private static AdaptivityItem Item(float difficulty, AnswerState outcome = AnswerState.Success, float guessing = 0) {
            return new AdaptivityItem { Difficulty = difficulty, DiscriminatingPower = 1, GuessingProbability = guessing, Outcome = outcome };
        }

        /// <summary>A negative-oriented criterion, as a game may hand in: the distance of the item to the ability.</summary>
        private class DistanceCriteria : IInformationCriteria {
            /// <summary>
            /// Scores 0 when the difficulty equals the ability and more the further apart they are;
            /// IsPositiveOriented returning false makes lower scores better.
            /// </summary>
            public double CalculateCriteria(List<AdaptivityItem> answeredItems, float currentAbility, AdaptivityItem nextItem) {
                return Math.Abs(nextItem.Difficulty - currentAbility);
            }

            public bool IsPositiveOriented() {
                return false;
            }
        }

        [Fact]
        public void AdaptiveSession_ServesReestimatesAndKeepsTheWindow() {
            var stage = OneToFive();
            var session = TestStage.Session(3, 2, stage);
            Assert.Equal("t3", session.GetNextItem().TaskId);
            session.AnswerItem(AnswerState.Success);
            Assert.Equal(4f, session.CurrentAbility);
            Assert.Equal(4f, session.ChangeItemRecords.Last().NewAbility);

            Assert.Equal("t4", session.GetNextItem().TaskId);
            session.AnswerItem(AnswerState.Failed);
            Assert.True(session.AnsweredItems.Last().MementoItem);
            // A success at difficulty 3 and a failure at 4 balance the likelihood halfway, at 3.5.
            Assert.Equal(3.5, session.CurrentAbility, 2);
            // The stage's own t4 item is served again even though t4 was just answered, since the
            // answered entry is a memento.
            Assert.Equal(stage.Items[3], session.GetNextItem());

            // The third answer overflows the window of two, so the oldest answer, t3, is reset to
            // Unanswered and rejoins the pool.
            session.AnswerItem(AnswerState.Success);
            Assert.Equal(AnswerState.Unanswered, stage.Items[2].Outcome);
            Assert.Contains(stage.Items[2], session.UnansweredItems);

            Assert.Throws<ArgumentException>(() => session.AnswerItem(AnswerState.Unanswered));
            Assert.Throws<ArgumentException>(() => session.AnswerItem(AnswerState.Denied));
            // A missing criterion passes the constructor and only fails once an item has to be
            // chosen.
            var noCriteria = new EstimationSession(AbilityType.TEST_ABILITY, null, new MLEHillClimbing());
            Assert.Throws<InvalidCriteriaException>(() => noCriteria.GetNextItem());
        }

        [Fact]
        public void GetNextItem_NegativeOrientedCriterion_PicksTheLowestValue() {
            var session = new EstimationSession(AbilityType.TEST_ABILITY, new DistanceCriteria(), new MLEHillClimbing(), 3);
            session.SetStagePool(new List<IAdaptivityStage> { OneToFive() });
            session.GetNextItem();
            session.AnswerItem(AnswerState.Success);
            // After the success the ability is 4, so t4 has distance 0, the lowest score.
            Assert.Equal("t4", session.GetNextItem().TaskId);
        }

        [Fact]
        public void DenyAndUnanswer_FollowTheirRules() {
            var stage = OneToFive();
            var session = TestStage.Session(3, 5, stage);
            for (var i = 0; i < 3; i++) {
                session.GetNextItem();
                session.AnswerItem(AnswerState.Success);
            }
            var denied = session.GetNextItem();
            Assert.Equal(stage.Items[0], session.DenyItem(denied));
            Assert.Equal(AnswerState.Denied, denied.Outcome);
            Assert.Equal(AnswerState.Denied, session.ChangeItemRecords.Last().Outcome);
            // While a denied item is pending, its replacement t1 cannot be denied in turn and
            // stays unanswered.
            Assert.Throws<InvalidOperationException>(() => session.DenyItem(stage.Items[0]));
            Assert.Equal(AnswerState.Unanswered, stage.Items[0].Outcome);
            Assert.Throws<ArgumentException>(() => session.AnswerItem(AnswerState.Success, denied));
            Assert.Throws<ArgumentException>(() => session.UnAnswerItem(denied));

            // Answering the replacement clears the deny, so the denied item goes back to
            // Unanswered.
            session.AnswerItem(AnswerState.Failed, stage.Items[0]);
            Assert.Equal(AnswerState.Unanswered, denied.Outcome);
            Assert.Throws<InvalidOperationException>(() => session.DenyItem(session.AnsweredItems.Last()));
            session.UnAnswerItem(stage.Items[4]);
            Assert.Contains(stage.Items[4], session.UnansweredItems);
        }

        [Fact]
        public void Stages_ServeOnlyTheirItemsAndAddedStagesJoinThePool() {
            var first = new TestStage("a", 1, 2);
            var added = new TestStage("b", 4, 9);
            var session = TestStage.Session(3, 5, first);
            session.AddStageToPool(added);
            // Passing a stage restricts the choice to its items: at ability 3, a2 is nearer than
            // a1.
            Assert.Equal(first.Items[1], session.GetNextItem(first));
            session.AnswerItem(AnswerState.Success, null, first);
            // With the ability at 6, the unrestricted pick is b4, two away, rather than b9 or a1.
            Assert.Equal(6f, session.CurrentAbility);
            Assert.Equal(added.Items[0], session.GetNextItem());
            Assert.Equal(first.Items[0], session.GetNextItem(first));
            session.AnswerItem(AnswerState.Success, first.Items[0]);
            // Once both items of stage a are answered, asking that stage for another item throws.
            Assert.Throws<InvalidOperationException>(() => session.GetNextItem(first));
            Assert.Equal(1, added.PoolIdx);
            session.RecordAllDifficulties();
            Assert.Throws<InvalidOperationException>(() => session.SetStagePool(new List<IAdaptivityStage> { added }));
        }

        [Fact]
        public void LoadItemWindow_ResumesWithMementosOfPoolTasks() {
            var earlier = TestStage.Session(3, 5, OneToFive());
            earlier.GetNextItem();
            earlier.AnswerItem(AnswerState.Success);
            var records = earlier.ChangeItemRecords.Append(new ChangeItemRecord(0, "elsewhere", AnswerState.Success)).ToArray();

            var session = TestStage.Session(3, 5, OneToFive());
            session.LoadItemWindow(records);
            // Only the pool task is restored, as a memento; the record for the task named
            // elsewhere is dropped.
            Assert.True(session.AnsweredItems.Single().MementoItem);
            // Loading leaves the ability at 3, so t3 is served again.
            Assert.Equal("t3", session.GetNextItem().TaskId);
            session.AnswerItem(AnswerState.Failed);
            // Without the loaded success, one failure alone would move the ability down to 2.
            Assert.Equal(3f, session.CurrentAbility);
        }

        [Fact]
        public void Normalization_MapsDifficultiesOnSetAndOnUpdate() {
            var stage = new TestStage("t", 2, 4, 6);
            var session = new EstimationSession(AbilityType.TEST_ABILITY, new FisherInformation(), new MLEHillClimbing(), 3);
            session.NormalizationActive = true;
            session.SetStagePool(new List<IAdaptivityStage> { stage });
            // Normalization maps the pool's range 2 to 6 linearly onto 1 to 10: 4 lies halfway, so
            // 1 + 0.5 × 9 = 5.5.
            Assert.Equal(new[] { 1f, 5.5f, 10f }, stage.Items.Select(i => i.Difficulty));

            stage.NewDifficulties = new[] { 6f, 4f, 2f };
            session.UpdateItemParameter();
            // Updated difficulties are mapped again, giving the same values in reverse order.
            Assert.Equal(new[] { 10f, 5.5f, 1f }, stage.Items.Select(i => i.Difficulty));

            Assert.Equal(0.5, new DifficultyMapper(0.0, 10.0, 0.0, 1.0).Map(5.0));
            // Values outside the source range are rejected, and so is a source or target range
            // given high to low.
            Assert.Throws<ArgumentException>(() => new DifficultyMapper(0.0, 10.0, 0.0, 1.0).Map(11.0));
            Assert.Throws<ArgumentException>(() => new DifficultyMapper(1.0, 0.0, 0.0, 1.0));
            Assert.Throws<ArgumentException>(() => new DifficultyMapper(0.0, 1.0, 1.0, 0.0));
        }

        [Fact]
        public void Logs_KeepEveryRecordInOrder() {
            var session = TestStage.Session(3, 5, new TestStage("t", 1, 2));
            session.AnswerItem(AnswerState.Success);
            var extra = new AdditionalDataRecord().LogPositions(new Vector3(1, 2, 3), new Vector3(4, 5, 6));
            session.LogRecord(extra);
            session.RecordAllDifficulties();

            Assert.Equal(2f, extra.PlayerPositionY);
            Assert.Equal(6f, extra.TargetPositionZ);
            Assert.True(extra.TimePassed >= 0);
            Assert.Same(extra, session.AdditionalDataRecords.Single());
            // The old difficulties are stored as JSON keyed by item index, wrapped in the SPNDR
            // and EPNDR markers.
            Assert.Equal("SPNDR{\"OldDifficulties\":[{\"ItemId\":0,\"Difficulty\":1.0},{\"ItemId\":1,\"Difficulty\":2.0}]}EPNDR", session.PreNormalizeDifficultyRecords.Single());
            // Records come back in logging order here: the answer, the extra data, then the
            // recalculation from RecordAllDifficulties.
            var ordered = session.GetRecordsOrdered();
            Assert.Same(session.ChangeItemRecords.Single(), ordered[0]);
            Assert.Same(extra, ordered[1]);
            Assert.IsType<RecalcItemParamRecord>(ordered[2]);

            var time = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            SerializableDateTime stored = time;
            Assert.Equal(time, (DateTime)stored);
        }

        [Fact]
        public void IrtParts_ComputeInformationEstimateAndLikelihood() {
            var fisher = new FisherInformation();
            var none = new List<AdaptivityItem>();
            // At ability equal to difficulty with discrimination 1, p is 0.5 and the information
            // p(1−p) is 0.25.
            Assert.Equal(0.25, fisher.CalculateCriteria(none, 0, Item(0)), 6);
            // With guessing c = 0.25, p = 0.25 + 0.75 × 0.5 = 0.625, and (q/p)·((p−c)/(1−c))²
            // gives 0.6 × 0.25 = 0.15.
            Assert.Equal(0.15, fisher.CalculateCriteria(none, 0, Item(0, guessing: 0.25f)), 6);
            Assert.Equal(0.5, fisher.CalculateCriteria(new List<AdaptivityItem> { Item(0) }, 0, Item(0)), 6);
            Assert.True(fisher.CalculateCriteria(none, 0, Item(0)) > fisher.CalculateCriteria(none, 0, Item(0.5f)));

            var estimator = new MLEHillClimbing();
            estimator.SetDifficultyBounds(1, 9);
            // With no answers the start value 5 comes back; one success at difficulty 5 moves it
            // to 7 and one failure to 3, inside the bounds 1 to 9.
            Assert.Equal(5, estimator.EstimateAbility(none, 5));
            Assert.Equal(7, estimator.EstimateAbility(new List<AdaptivityItem> { Item(5) }, 5));
            Assert.Equal(3, estimator.EstimateAbility(new List<AdaptivityItem> { Item(5, AnswerState.Failed) }, 5));
            Assert.Throws<ArgumentException>(() => estimator.EstimateAbility(new List<AdaptivityItem> { Item(5, AnswerState.Unanswered) }, 5));

            // At ability 0 the success at difficulty 1 has p = 1/(1+e) and the failure at
            // difficulty 0 has q = 0.5; the log-likelihood is the sum of their logs.
            var likelihood = IRTUtility.LogLikelihood(0, new List<AdaptivityItem> { Item(1), Item(0, AnswerState.Failed) });
            Assert.Equal(Math.Log(1 / (1 + Math.E)) + Math.Log(0.5), likelihood, 5);
        }
    }
}
