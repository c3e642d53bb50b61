// Stand-in for the Unity engine's UnityEngine assembly, which is not on these machines: only the
// members that AdaptivityCore uses, so that the library builds and runs outside Unity.
using System;
using Newtonsoft.Json;

namespace UnityEngine {

    /// <summary>Marks a field for Unity's serializer; it has no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public enum RuntimePlatform {
    }

    public static class Mathf {
        public static float Exp(float power) {
            return (float)Math.Exp(power);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    public static class JsonUtility {
        /// <summary>Serializes the object's public fields to JSON through Newtonsoft.Json.</summary>
        public static string ToJson(object obj) {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
