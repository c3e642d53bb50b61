/*
 * Declares the contracts for adaptive ability estimation: a manager whose session methods are
 * keyed by AbilityType, stages that generate items and update their parameters, and generators
 * that return the list of stages. It also defines the AbilityType values used as those keys and
 * stored in the persistence records.
 */
using AdaptivityCore.AdaptivityCore.Persistence;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdaptivityCore
{
    public interface IAdaptivityManager
    {
        /// <summary>
        /// stageGenerationInfo, criteria and estimator are optional and default to null.
        /// </summary>
        void InitializeSession(AbilityType a, float initialAbility, IStageGenerator generator, List<int> stageGenerationInfo = null, IInformationCriteria criteria = null, IAbilityEstimator estimator = null);
        IAdaptivityStage NextStage(AbilityType ability);
        AdaptivityItem NextItem(AbilityType abilityType, IAdaptivityStage stage = null);
        AdaptivityItem CurrentItem(AbilityType abilityType);
        EstimationSession FinishSession(AbilityType a);
        float GetCurrentAbility(AbilityType a);
        void UpdateItemParameter(AbilityType a);
        void SetItemOutcome(AbilityType abilityType, AdaptivityItem.AnswerState outcome);
        bool SerializeSession(AbilityType abilityType);
        List<EstimationSession> FinishAllSessions();
        /// <summary>
        /// Log records to manager
        /// </summary>
        void LogRecord(AbilityType abilityType,object record);
    }

    public interface IAdaptivityStage
    {
        /// <summary>
        /// task id
        /// </summary>
        string TaskId { get; set; }
        int PoolIdx { get; set; }
        string Guid { get; set; }
        /// <summary>
        /// Each optional func reduces a list of floats to one float for difficulty, discrimination
        /// or guessing probability, and all three default to null.
        /// </summary>
        List<AdaptivityItem> GenItems(AbilityType a, Func<List<float>, float> difficultyFunc = null, Func<List<float>, float> discriminationFunc = null, Func<List<float>, float> guessingProbFunc = null);
        void UpdateItemParameter(AbilityType a);
    }

    public interface IStageGenerator
    {
        List<IAdaptivityStage> GenerateStages();
    }
    /// <summary>
    /// Unity serializes enum fields such as ItemWindow.AbilityType as their integer value, so
    /// adding a member anywhere but the end shifts the meaning of stored data.
    /// </summary>
    [Serializable]
    public enum AbilityType
    {
        DARTBOARD2D_XY,//0
        DARTBOARD2D_XZ,//1
        DARTBOARD2D_ZY,//2

        DARTBOARD3D_XYZ,//3

        PINATA_MODE1D_XYZ,//4
        PINATA_MODE1D_X,//5
        PINATA_MODE1D_Y,//6
        PINATA_MODE1D_Z,//7

        SHELL_MODE2D_XYZ,//8
        SHELL_MODE2D_X,//9
        SHELL_MODE2D_Y,//10
        SHELL_MODE2D_Z,//11
        SHELL_MODE2D_XY,//12
        SHELL_MODE2D_XZ,//13
        SHELL_MODE2D_ZY,//14

        UFO_MODE2D_XY,//15
        UFO_MODE2D_XZ,//16
        UFO_MODE2D_ZY,//17

        SUBMARINE_MODE2D_XY,//18
        SUBMARINE_MODE2D_XZ,//19
        SUBMARINE_MODE2D_ZY,//20

        SUBMARINE_MODE3D_XYZ,//21

        CTG_MAZE_XYZ,//22
        CTG_RAILSHOOTER_XYZ,//23
        CTG_OPERATION_XYZ,//24

        ORIGIN_DETECTION_XYZ,//25
        ORIGIN_DETECTION_X,//26
        ORIGIN_DETECTION_Y,//27
        ORIGIN_DETECTION_Z,//28

        /// <summary>
        /// The unnumbered entries continue the sequence: PATH_FINDING_XYZ is 29, PATH_FINDING_Z is
        /// 32 and TEST_ABILITY is 33.
        /// </summary>
        PATH_FINDING_XYZ,
        PATH_FINDING_X,
        PATH_FINDING_Y,
        PATH_FINDING_Z,

        TEST_ABILITY
    };
}
