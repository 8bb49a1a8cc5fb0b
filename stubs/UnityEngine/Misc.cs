// Stand-in for the Unity engine: cameras, sound, animation, art, saved preferences, logging and input, kept plain.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float orthographicSize = 5;
        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float volume = 1;
        public float pitch = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets a flag: nothing is heard, and isPlaying stays true until Stop. In Unity
        /// it turns false once a clip that does not loop ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>
        /// Any name is stored here, while Unity's Animator holds only its controller's parameters
        /// and warns about others.
        /// </summary>
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        internal override void Cloned() => parameters = new Dictionary<string, object>(parameters);
    }

    public class ParticleSystem : Component { }

    /// <summary>Draws nothing: there is no renderer here.</summary>
    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
    }

    public class Material { }

    public struct Color
    {
        public float r, g, b, a;
        public static Color red => new Color { r = 1, a = 1 };
    }

    /// <summary>Draws nothing: there is no renderer here.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>Kept in memory for as long as the program runs.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) ? (int)v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) ? (string)v : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Input
    {
        /// <summary>The device's tilt, set by whoever plays.</summary>
        public static Vector3 acceleration;
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HideInInspector : System.Attribute { }

    public enum PrimitiveType { Cube }
}
