using UnityEngine;

namespace AdaptivityCore {
    /// <summary>
    /// Serialized record of one task in the adaptive session; the stage reference and memento flag
    /// are non-serialized and are lost on round trip, while StageGuid survives.
    /// </summary>
    [System.Serializable]
    public class AdaptivityItem {
        /// <summary>
        /// The numeric values matter: answered states are exactly those &gt;= 0, and the estimator
        /// casts Outcome to int and uses it as the exponent x (0 or 1) in the likelihood.
        /// </summary>
        public enum AnswerState {
            Denied = -2,
            Unanswered = -1,
            Failed = 0,
            Success = 1,
        };
        [SerializeField]
        private string taskId = "";
        [SerializeField]
        private float difficulty;
        [SerializeField]
        private float discriminatingPower;
        [SerializeField]
        private float guessingProbability;
        [SerializeField]
        private int poolIdx = -1;
        [SerializeField]
        private AnswerState outcome = AnswerState.Unanswered;
        [SerializeField]
        private string stageGuid = "";
        [System.NonSerialized]
        private IAdaptivityStage stage = null;
        [System.NonSerialized]
        private bool mementoItem = false;

        public float Difficulty {
            get { return difficulty; }
            set { difficulty = value; }
        }

        /// <summary>a measure for the discrimination capability of the item, that is how ability above and below the item's difficulty are differentiated
        /// see Item Response Theory (IRT) and the two-parameter logistic function (2pl-function)</summary>
        public float DiscriminatingPower {
            get { return discriminatingPower; }
            set { discriminatingPower = value; }
        }

        /// <summary>a measure for the probability of positive response by guessing 
        /// see Item Response Theory (IRT) and the three-parameter logistic function (3pl-function)</summary>
        public float GuessingProbability {
            get { return guessingProbability; }
            set { guessingProbability = value; }
        }

        /// <summary>the outcome of the most recent answer to the item</summary>
        public AnswerState Outcome {
            get { return outcome; }
            set { outcome = value; }
        }

        /// <summary>the stage of the adaptivity session, the item was created by</summary>
        public IAdaptivityStage Stage {
            get { return stage; }
            set { stage = value; }
        }

        /// <summary>id of the according task for this adaptivity item</summary>
        public string TaskId {
            get { return taskId; }
            set { taskId = value; }
        }

        /// <summary>true, if the item was created to represent a memento of a previously chosen item, else false.</summary>
        public bool MementoItem {
            get { return mementoItem; }
            set { mementoItem = value; }
        }

        /// <summary>unique id of the item in the current pool of adaptivity items, this may change for items in a new pool</summary>
        public int PoolIdx {
            get { return poolIdx; }
            internal set { poolIdx = value; }
        }

        /// <summary>The guid of the stage that created the item</summary>
        public string StageGuid {
            get { return stageGuid; }
            set { stageGuid = value; }
        }
    }
}
