/*
 * Serializable records of an adaptive-testing session's history: each answer change with the
 * item's parameters at that moment, a window grouping changes with an ability type and current
 * ability, old difficulties saved before a recalculation, and a DateTime stored as a long. Fields
 * are public or marked SerializeField so that Unity's serializer writes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdaptivityCore.AdaptivityCore.Persistence
{


    /// <summary>
    /// One answer event for a pooled item; the constructor leaves the three Current fields at zero,
    /// so call SetItemParameter to capture the item's state.
    /// </summary>
    [Serializable]
    public class ChangeItemRecord
    {
        public string TaskId = "";
        public int PoolIdx = -1;
        public AdaptivityItem.AnswerState Outcome;
        public float CurrentDifficulty;
        public float CurrentDiscriminationPower;
        public float CurrentGuessingProbability;
        /// <summary>
        /// Stays -100 when the constructor is called without a new ability.
        /// </summary>
        public float NewAbility = -100f;
        public bool Memento = false;
        public ChangeItemRecord(int poolIdx, string taskId, AdaptivityItem.AnswerState outcome, float newAbility = -100f, bool memento = false)
        {
            PoolIdx = poolIdx;
            TaskId = taskId;
            Outcome = outcome;
            NewAbility = newAbility;
            Memento = memento;
        }
        public override string ToString()
        {
            return "ItemChange PoolIdx: " + PoolIdx + "    TaskID: " + TaskId + "    Outcome: " + Outcome + "    Memento: " + Memento + "    newAbility: " + NewAbility;

        }

        /// <summary>
        /// Copies the item's difficulty, guessing probability and discriminating power as float
        /// values, so later changes to the item do not alter this record.
        /// </summary>
        public void SetItemParameter(AdaptivityItem item)
        {
            CurrentDifficulty = item.Difficulty;
            CurrentGuessingProbability = item.GuessingProbability;
            CurrentDiscriminationPower = item.DiscriminatingPower;
        }

    }

    [Serializable]
    public class ItemWindow
    {
        /// <summary>
        /// Has no initializer, so a newly constructed window holds null here until the property is
        /// set.
        /// </summary>
        [SerializeField]
        ChangeItemRecord[] changeItemRecords;

        public ChangeItemRecord[] ChangeItemRecords
        {
            get
            {
                return changeItemRecords;
            }
            set
            {
                changeItemRecords = value;
            }
        }

        [SerializeField]
        AbilityType abilityType;

        public AbilityType AbilityType
        {
            get
            {
                return abilityType;
            }
            set
            {
                abilityType = value;
            }
        }

        [SerializeField]
        float currentAbility;

        public float CurrentAbility
        {
            get
            {
                return currentAbility;
            }

            set
            {
                currentAbility = value;
            }
        }
    }

    [Serializable]
    public class RecalcItemParamRecord
    {
        public List<ItemDifficultyRecord> OldDifficulties = new List<ItemDifficultyRecord>();

        /// <summary>
        /// Keeps the passed list itself in place of the empty default list.
        /// </summary>
        public RecalcItemParamRecord(List<ItemDifficultyRecord> oldDifficulties)
        {
            OldDifficulties = oldDifficulties;
        }

        /// <summary>
        /// Builds one line per old difficulty, so an empty list yields an empty string.
        /// </summary>
        public override string ToString()
        {
            string builder = "";

            foreach (var d in OldDifficulties)
            {
                builder += "ItemRecalc poolIndex: " + d.ItemId + "   oldDifficulty: " + d.Difficulty + " \n";
            }
            return builder;
        }
    }

    [Serializable]
    public struct SerializableDateTime
    {

        /// <summary>
        /// Windows file time in 100-nanosecond ticks, so the default of 0 converts back to the
        /// file-time epoch.
        /// </summary>
        public long Value;

        public static implicit operator DateTime(SerializableDateTime jdt)
        {
            return DateTime.FromFileTimeUtc(jdt.Value);
        }

        /// <summary>
        /// ToFileTimeUtc throws ArgumentOutOfRangeException for times before the file-time epoch,
        /// and converting back always gives a UTC DateTime whatever the input's Kind.
        /// </summary>
        public static implicit operator SerializableDateTime(DateTime dt)
        {
            return new SerializableDateTime { Value = dt.ToFileTimeUtc() };
        }
    }

    [Serializable]
    public class ItemDifficultyRecord
    {
        public int ItemId;
        public float Difficulty;
    }

}
