using System;
using UnityEngine;

namespace AdaptivityCore.AdaptivityCore.Persistence {

    /// <summary>
    /// Either Positions or Storygenerationdata should be logged in one entry of additional data.
    /// </summary>
    [Serializable]
    public class AdditionalDataRecord {

        public float TargetPositionX;
        public float TargetPositionY;
        public float TargetPositionZ;
        public float PlayerPositionX;
        public float PlayerPositionY;
        public float PlayerPositionZ;
        //Story Values 
        public int SpecialData = -1;
        public string SpecialDataDescriptor;
        public SerializableDateTime RoundStart;
        public SerializableDateTime RoundEnd;
        public double TimePassed = -1.0;
        /// <summary>
        /// Creates a new record and sets the round start to the current UTC time.
        /// </summary>
        public AdditionalDataRecord() {
            // Start time is fixed at construction, so create the record when the round begins.
            RoundStart = (SerializableDateTime)DateTime.UtcNow;
        }

        public AdditionalDataRecord LogPositions(Vector3 playerPos, Vector3 targetPos, bool logRoundTime = true) {
            PlayerPositionX = playerPos.x;
            PlayerPositionY = playerPos.y;
            PlayerPositionZ = playerPos.z;
            TargetPositionX = targetPos.x;
            TargetPositionY = targetPos.y;
            TargetPositionZ = targetPos.z;
            RoundEnd = (SerializableDateTime)DateTime.UtcNow;
            if (logRoundTime) {
                // Elapsed time in milliseconds from construction to this call.
                TimePassed = (((DateTime)RoundEnd) - ((DateTime)RoundStart)).TotalMilliseconds;
            }

            return this;
        }
    }
}
