using System;
using System.Collections.Generic;
using System.Linq;
using AdaptivityCore.AdaptivityCore.Persistence;
using UnityEngine;

namespace AdaptivityCore {

    /// <summary>
    /// One learner's adaptive test session: it owns the item pool, answered, unanswered and denied
    /// lists, the ability estimate and the serialized log records.
    /// </summary>
    [System.Serializable]
    public class EstimationSession {
        [SerializeField]
        public float CurrentAbility;

        [SerializeField]
        public AbilityType AbilityType;

        private IInformationCriteria criteria;
        private IAbilityEstimator estimator;

        [SerializeField]
        public int SizeOfItemWindow;

        private AdaptivityItem currentItem;

        /// <summary>
        /// Starts at the opposite extremes so that the first item compared replaces both bounds.
        /// </summary>
        [SerializeField]
        public double MaxDifficulty = Double.MinValue;

        [SerializeField]
        public double MinDifficulty = Double.MaxValue;

        private List<AdaptivityItem> itemPool = new List<AdaptivityItem>();
        [SerializeField]
        public double UpperBound = 10.0f;
        [SerializeField]
        public double LowerBound = 1.0f;

        [SerializeField]
        public string Guid = "";
        [SerializeField]
        public bool NormalizationActive;
        private DifficultyMapper mapper;

        [SerializeField]
        public List<ChangeItemRecord> ChangeItemRecords = new List<ChangeItemRecord>();

        [SerializeField]
        public List<AdditionalDataRecord> AdditionalDataRecords = new List<AdditionalDataRecord>();

        [SerializeField]
        public SerializableDateTime CreatedAt;

        [SerializeField]
        public string ProfileId;

        [SerializeField]
        public RuntimePlatform OperatingSystem;

        [SerializeField]
        public string OperatingSystemVersion;

        [SerializeField]
        public string ApplicationVersion;

        [SerializeField]
        public List<string> PreNormalizeDifficultyRecords = new List<string>();

        private List<IAdaptivityStage> stagePool = new List<IAdaptivityStage>();
        /// <summary>
        /// Incremented for every logged record and otherwise unread here.
        /// </summary>
        private int recordCounter = -1;
        private List<object> records = new List<object>();
        private List<AdaptivityItem> answeredItems = new List<AdaptivityItem>();
        private List<AdaptivityItem> unansweredItems = new List<AdaptivityItem>();
        private List<AdaptivityItem> deniedItems = new List<AdaptivityItem>();

        /// <summary>
        /// [Additional data]
        /// Used to store an integer value which can determine how stage is performed regarding to e.g. story data.
        /// </summary>
        [SerializeField]
        public int StageGenerationDataOne = -1;

        /// <summary>
        /// [Additional data]
        /// Used to store an integer value which can determine how stage is performed regarding to e.g. story data.
        /// </summary>
        [SerializeField]
        public int StageGenerationDataTwo = -1;

        public EstimationSession() {
        }

        public EstimationSession(AbilityType a, IInformationCriteria criteria, IAbilityEstimator estimator, float initialAbility = 0, int itemWindow = 5, List<AdaptivityItem> pool = null) {
            this.SizeOfItemWindow = itemWindow;
            this.CurrentAbility = initialAbility;
            this.criteria = criteria;
            this.estimator = estimator;

            if (pool == null) {
                this.itemPool = new List<AdaptivityItem>();
            }
            else {
                this.itemPool = pool;
            }

            AbilityType = a;
        }

        public List<AdaptivityItem> AnsweredItems {
            get { return answeredItems; }
            set { answeredItems = value; }
        }

        public List<AdaptivityItem> UnansweredItems {
            get { return unansweredItems; }
            set { unansweredItems = value; }
        }

        public AdaptivityItem CurrentItem {
            get { return this.currentItem; }
        }

        public List<AdaptivityItem> ItemPool {
            get { return this.itemPool; }
        }

        /// <summary>
        /// Exposed as object lists; the setter casts each element and throws if one is not an
        /// IAdaptivityStage.
        /// </summary>
        public List<object> StagePool {
            get { return stagePool.Cast<object>().ToList(); }
            set { this.stagePool = value.Cast<IAdaptivityStage>().ToList(); }
        }

        public IInformationCriteria Criteria {
            get { return criteria; }
        }

        public IAbilityEstimator Estimator {
            get { return estimator; }
        }

        /// <summary>choose next item based on selection criteria</summary>
        /// <returns> the next adaptivity item of choice</returns>
        public virtual AdaptivityItem GetNextItem(IAdaptivityStage stage = null) {
            if (this.criteria == null) {
                throw new InvalidCriteriaException("No InformationCriteria given!");
            }
            //get items for the window
            var itemsInWindow = this.GetItemsInItemWindow(this.answeredItems, this.SizeOfItemWindow);

            AdaptivityItem bestItem = null;

            // if no items where answered yet, return an item near the current ability estimate
            if (this.answeredItems.Count == 0) {
                bestItem = ChooseFirstItem(stage == null ? this.unansweredItems : this.unansweredItems.Intersect(stage.GenItems(this.AbilityType)).ToList());
                this.currentItem = bestItem;
                return bestItem;
            }

            //evaluate criteria for every possible item with the value of the answered items and the potential candidate
            var positive = this.criteria.IsPositiveOriented();
            var critMax = positive ? Double.MinValue : Double.MaxValue;
            double crit = 0.0;

            // Candidates are visited in random order, and only a strictly better criterion
            // replaces the best, so among equal scores the winner is random.
            var items = new List<int>(Enumerable.Range(0, this.unansweredItems.Count));
            var rand = new System.Random();

            while (items.Count > 0) {
                var idx = items[rand.Next(0, items.Count)];
                var item = this.unansweredItems.ElementAt(idx);
                if (stage != null) {
                    // With a stage given, only unanswered items that stage generates and whose
                    // PoolIdx matches are eligible.
                    if (!stage.GenItems(this.AbilityType).Contains(item) ||
                            !this.IsItemWithIDInStage(stage, item)) {
                        items.Remove(idx);
                        continue;
                    }
                }

                if (this.deniedItems.Contains(item)) {
                    items.Remove(idx);
                    continue;
                }


                crit = this.criteria.CalculateCriteria(itemsInWindow, this.CurrentAbility, item);
                if (positive ? crit > critMax : crit < critMax) {
                    critMax = crit;
                    bestItem = item;
                }

                items.Remove(idx);
            }

            //this is the last item to be returned in the next function call
            this.currentItem = bestItem;
            if (bestItem == null) {
                throw new InvalidOperationException("No selectable item left! Every unanswered item is denied or outside the given stage.");
            }
            if (currentItem.MementoItem) {
                throw new InvalidOperationException("Illegal State! A memento item should never be chosen by getNextItem()! The itempool seems to be corrupted.");
            }

            return bestItem;
        }

        /// <summary>
        /// Loads an existing item window
        /// </summary>
        /// <param name="itemWindow">The deserialized item window from a previous session.</param>
        public void LoadItemWindow(ChangeItemRecord[] itemWindow) {
            for (var i = 0; i < itemWindow.Length; i++) {
                var change = itemWindow[i];
                if (change != null) {
                    if (this.ItemPoolContainsTaskId(change.TaskId)) {
                        var item = new AdaptivityItem();
                        item.MementoItem = true;
                        item.Difficulty = change.CurrentDifficulty;
                        item.DiscriminatingPower = change.CurrentDiscriminationPower;
                        item.GuessingProbability = change.CurrentGuessingProbability;
                        item.Outcome = change.Outcome;
                        item.TaskId = change.TaskId;
                        item.PoolIdx = change.PoolIdx;
                        // Insert at the front so that, after the loop, record order is reversed in
                        // the list.
                        this.answeredItems.Insert(0, item);
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes the item difficulties of all stages in the current itempool.
        /// </summary>
        public void NormalizeItemDifficulties() {
            if (this.NormalizationActive) {

                // The mapper is created once from the bounds at that moment and reused on later
                // calls.
                if (this.mapper == null) {
                    this.mapper = new DifficultyMapper(this.MinDifficulty, this.MaxDifficulty, this.LowerBound, this.UpperBound);
                }

                foreach (var item in this.itemPool) {

                    item.Difficulty = this.mapper.Map(item.Difficulty);
                }

                // After mapping, the bounds become the output range, so a repeated call maps
                // [LowerBound, UpperBound] onto itself.
                MaxDifficulty = this.UpperBound;
                MinDifficulty = this.LowerBound;
            }
        }

        /// <summary>
        /// Calculates the min and max difficulty.
        /// </summary>
        public void CalculateMinAndMaxDifficulty() {
            // Only widens the existing bounds; it never shrinks them after difficulties drop.
            foreach (var item in this.itemPool) {
                MaxDifficulty = MaxDifficulty < item.Difficulty ? item.Difficulty : MaxDifficulty;
                MinDifficulty = MinDifficulty > item.Difficulty ? item.Difficulty : MinDifficulty;
            }
        }

        /// <summary>Denies an item that should not be presented next. If this item was the
        /// last selectable item to be presented, this procedure will throw an exception.</summary>
        /// <param name="item">The item to deny.</param>
        public AdaptivityItem DenyItem(AdaptivityItem item) {
            if (item.MementoItem) {
                throw new InvalidOperationException("Illegal Operation! A memento item can never be denied! A memento item only represents an answer and not a chosen item representing a task!");
            }

            if (this.deniedItems.Count == this.unansweredItems.Count - 1) {
                throw new InvalidOperationException("Cannot deny the last undenied Item! Please answer the current Item first.");
            }

            this.deniedItems.Add(item);
            item.Outcome = AdaptivityItem.AnswerState.Denied;

            //log the task change
            var logRecord = new ChangeItemRecord(item.PoolIdx, item.TaskId, item.Outcome, -100, item.MementoItem);
            logRecord.SetItemParameter(item);
            this.LogRecord(logRecord);

            //return the new next item
            return this.GetNextItem(null);
        }
        /// <summary>Unanswers a given item and puts it back to the unanswered items.</summary>
        /// <param name="item">Adaptivity Item.</param>
        public void UnAnswerItem(AdaptivityItem item) {
            if (this.deniedItems.Contains(item)) {
                throw new ArgumentException("Item is denied and should not be unanswered!");
            }
            item.Outcome = AdaptivityItem.AnswerState.Unanswered;
            this.answeredItems.Remove(item);
            // Memento items are only answer copies and never go back into the selectable list.
            if (!item.MementoItem) {
                this.unansweredItems.Add(item);
            }

            //log the unanswer action as a report record
            var logRecord = new ChangeItemRecord(item.PoolIdx, item.TaskId, item.Outcome, -100, item.MementoItem);
            logRecord.SetItemParameter(item);
            this.LogRecord(logRecord);
        }

        /// <summary>
        /// Resets the denied items for proper evaluation after answering the current item.
        /// </summary>
        public void ResetDeniedItems() {
            foreach (var item in this.deniedItems) {
                item.Outcome = AdaptivityItem.AnswerState.Unanswered;
            }

            this.deniedItems.Clear();
        }

        /// <summary>
        /// Sets the adaptivity stage pool.
        /// </summary>
        /// <param name="pool">The stage pool.</param>
        public virtual void SetStagePool(List<IAdaptivityStage> pool) {
            int idx = 0;
            int poolIdx = 0;
            // Only the first call fills the pool; PoolIdx numbering and difficulty bounds are
            // derived here before normalization runs.
            if (this.stagePool.Count == 0) {
                this.stagePool = pool;
                foreach (IAdaptivityStage stage in pool) {
                    foreach (var item in stage.GenItems(this.AbilityType)) {
                        item.PoolIdx = idx;
                        this.itemPool.Add(item);
                        this.unansweredItems.Add(item);
                        MaxDifficulty = MaxDifficulty < item.Difficulty ? item.Difficulty : MaxDifficulty;
                        MinDifficulty = MinDifficulty > item.Difficulty ? item.Difficulty : MinDifficulty;
                        idx++;
                    }
                    stage.PoolIdx = poolIdx;
                    poolIdx++;
                }

                this.NormalizeItemDifficulties();

                return;
            }

            throw new InvalidOperationException("Stagepool was already setted. Finish and reinitialize Session to use different stages!");
        }

        /// <summary>
        /// Adds a stage to the session.<see cref="IAdaptivityStage"/>
        /// </summary>
        /// <param name="stage">The stage.</param>
        public virtual void AddStageToPool(IAdaptivityStage stage) {
            if (!this.stagePool.Contains(stage)) {
                stage.PoolIdx = this.stagePool.Count;
                this.stagePool.Add(stage);
                foreach (var item in stage.GenItems(this.AbilityType)) {
                    item.PoolIdx = this.itemPool.Count;
                    this.itemPool.Add(item);
                    this.unansweredItems.Add(item);
                }
                this.CalculateMinAndMaxDifficulty();

                return;
            }
            throw new InvalidOperationException("Stagepool already contains this specific stage!");
        }

        public void RecordAllDifficulties() {

            //wrap the difficulties in extra lists
            var itemDifficulties = new List<ItemDifficultyRecord>();

            foreach (var item in itemPool) {
                if (item.PoolIdx < 0) {
                    throw new InvalidOperationException("Item with no valid pool index was found! The Itempool seems to corrupted!");
                }
                itemDifficulties.Add(new ItemDifficultyRecord() { ItemId = item.PoolIdx, Difficulty = item.Difficulty });
            }

            //create a report record of the difficulty change of all items
            var logRecord = new RecalcItemParamRecord(itemDifficulties);
            this.LogRecord(logRecord);
        }
        /// <summary>
        /// Answers the specified item.
        /// </summary>
        /// <param name="outcome">The outcome of the answer. Success for correct, Failed for incorrect.</param>
        /// <param name="item">Adaptivity Item to be answered. May be null, if the nextTask() method was called before.</param>
        public void AnswerItem(AdaptivityItem.AnswerState outcome, AdaptivityItem item = null, IAdaptivityStage stage = null) {

            if (outcome == AdaptivityItem.AnswerState.Unanswered) {
                throw new ArgumentException("Illegal answer state please use UnAnswerItem() instead.");
            }

            if (outcome == AdaptivityItem.AnswerState.Denied) {
                throw new ArgumentException("Illegal answer state please use DenyItem() instead.");
            }


            //if the item is not given via parameter, select the item to be actually answered
            AdaptivityItem ansItem;
            if (stage != null) {
                ansItem = this.GetNextItem(stage);
            }
            else if (item != null) {
                ansItem = item;
            }
            else if (this.currentItem == null) {
                ansItem = this.GetNextItem(null);
            }
            else {
                ansItem = this.currentItem;
            }

            if (this.deniedItems.Contains(ansItem)) {
                throw new ArgumentException("Item is denied and should not be answered!");
            }

            // A failed answer adds a memento copy and leaves the real item unanswered so it can be
            // offered again; only a success removes it from the selection.
            bool logAsReport = (outcome == AdaptivityItem.AnswerState.Failed);
            if (logAsReport) {
                var memento = new AdaptivityItem();
                memento.MementoItem = true;
                memento.Difficulty = ansItem.Difficulty;
                memento.DiscriminatingPower = ansItem.DiscriminatingPower;
                memento.GuessingProbability = ansItem.GuessingProbability;
                memento.Outcome = outcome;
                memento.TaskId = ansItem.TaskId;
                memento.PoolIdx = ansItem.PoolIdx;
                this.answeredItems.Add(memento);
            }
            else {
                ansItem.Outcome = outcome;

                this.answeredItems.Add(ansItem);
                this.unansweredItems.Remove(ansItem);
            }

            // Denials last only until the next answer.
            this.ResetDeniedItems();

            // Must follow adding the answer, because the estimate uses the window that now
            // includes it.
            this.CalculateCurrentAbility();

            //generate the log record and push it out
            var logRecord = new ChangeItemRecord(ansItem.PoolIdx, ansItem.TaskId, outcome, this.CurrentAbility, logAsReport);
            logRecord.SetItemParameter(ansItem);
            this.LogRecord(logRecord);

        }

        /// <summary>
        /// Logs the adaptivity change record.
        /// </summary>
        /// <param name="record">The record to be logged.</param>
        public void LogRecord(object record) {
            this.recordCounter++;
            this.records.Add(record);
            if (record is ChangeItemRecord) {
                this.ChangeItemRecords.Add((ChangeItemRecord)record);
            }
            else if (record is AdditionalDataRecord) {
                this.AdditionalDataRecords.Add((AdditionalDataRecord)record);
            }
            else if (record is RecalcItemParamRecord) {
                var jsonString = JsonUtility.ToJson((RecalcItemParamRecord)record);
                // Difficulty snapshots are stored as JSON wrapped in fixed start and end markers
                // inside a string list.
                this.PreNormalizeDifficultyRecords.Add("SPNDR" + jsonString + "EPNDR");
            }



        }

        public List<object> GetRecordsOrdered() {
            return new List<object>(this.records);
        }

        /// <summary>
        /// Asks the adaptivity stage pool to update their contained item parameters and calculates the item difficulty bounds.
        /// Note that this must be called before any item has been gathered or anwserd
        /// <see cref="IAdaptivityStage.UpdateItemParameter"/>
        /// </summary>
        public void UpdateItemParameter() {
            foreach (IAdaptivityStage stage in this.stagePool) {
                stage.UpdateItemParameter(this.AbilityType);
            }

            // With normalization the estimator is bounded by the fixed target range, not by the
            // observed difficulties.
            if (NormalizationActive) {
                this.NormalizeItemDifficulties();
                this.estimator.SetDifficultyBounds((float)this.LowerBound, (float)this.UpperBound);
            }
            else {
                this.CalculateMinAndMaxDifficulty();
            }
        }

        private bool ItemPoolContainsTaskId(string taskId) {
            foreach (var item in this.itemPool) {
                if (item.TaskId.Equals(taskId)) {
                    return true;
                }
            }

            return false;
        }

        private bool IsItemAnswered(AdaptivityItem item) {
            // Relies on Failed and Success being the only non-negative AnswerState values.
            return item.Outcome >= 0;
        }

        private List<AdaptivityItem> GetItemsInItemWindow(List<AdaptivityItem> allItems, int? window) {
            // A missing, non-positive or larger-than-available window uses all answered items;
            // else the most recent window.Value, e.g. 5 of 8 gives indices 3..7.
            if ((window == null) || (window > allItems.Count) || (window <= 0)) {
                return allItems;
            }
            else {
                return allItems.GetRange(allItems.Count - window.Value, window.Value);
            }
        }

        private bool IsItemWithIDInStage(IAdaptivityStage stage, AdaptivityItem candidate) {
            foreach (var item in stage.GenItems(this.AbilityType)) {
                if (candidate.PoolIdx.Equals(item.PoolIdx)) {
                    return true;
                }
            }

            return false;
        }

        private bool ItemIsExcluded(AdaptivityItem adaptivityItem) {
            return this.deniedItems.Contains(adaptivityItem);
        }

        private AdaptivityItem ChooseFirstItem(List<AdaptivityItem> items) {
            // Throws on an empty list.
            var bestItem = items[0];
            //one could start with one item, but has to do better
            if (this.deniedItems.Contains(bestItem)) {
                foreach (var item in items) {
                    if (!this.deniedItems.Contains(item)) {
                        bestItem = item;
                    }
                }
            }
            var diffMin = float.MaxValue;
            var idxs = new List<int>(Enumerable.Range(0, items.Count));
            var rand = new System.Random();

            int idx = 0;

            while (idxs.Count > 0) {
                idx = idxs[rand.Next(0, idxs.Count)];
                var item = items[idx];
                var diff = Math.Abs(item.Difficulty - this.CurrentAbility);
                // Ties keep the first item seen in the random visiting order.
                if (diff < diffMin && !this.deniedItems.Contains(item)) {
                    diffMin = diff;
                    bestItem = item;
                }

                idxs.Remove(idx);
            }

            return bestItem;
        }

        private float CalculateCurrentAbility() {
            this.estimator.SetDifficultyBounds(this.MinDifficulty, this.MaxDifficulty);
            var itemsInWindow = this.GetItemsInItemWindow(this.answeredItems, this.SizeOfItemWindow);
            var toBeUnAnswered = new List<AdaptivityItem>();
            // Answers that fall out of the window are unanswered, which trims answeredItems to the
            // window and puts real items back into selection.
            foreach (var item in this.answeredItems) {
                if (!itemsInWindow.Contains(item)) {
                    toBeUnAnswered.Add(item);
                }
            }
            toBeUnAnswered.ForEach(item => {
                this.UnAnswerItem(item);
            });
            this.CurrentAbility = (float)this.estimator.EstimateAbility(itemsInWindow, this.CurrentAbility);

            return this.CurrentAbility;
        }
    }
}
